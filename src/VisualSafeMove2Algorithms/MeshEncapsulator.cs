/*
 * Builds a polygon of at most maxVertices vertices that encloses a triangle mesh. The mesh is
 * rasterised as triangle outlines and traced into a concave hull. Both that hull and the convex
 * hull of its points are then reduced toward the limit, and the smaller usable candidate is
 * returned. Argument, invalid-operation and GDI+ failures are rethrown as AlgorithmException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using VisualSafeMove2Common;
using VisualSafeMove2Common.Geometries;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
    public static class MeshEncapsulator
    {
        public static SimplePolygon2D CreateConcaveHull(IEnumerable<Vector2D> vertices, IEnumerable<int> triangleIndices, int maxVertices, IZoneValidator zoneValidator)
        {
            SimplePolygon2D encapsulation;
            try
            {
                var buffer = 5;
                // Path width 2 pads the extent by about 1.41 units per side, with 1000 pixels per
                // unit preferred and a 5-pixel buffer.
                var transform = new ImageWorldTransform(vertices, 2, 1000, 10000000, buffer); // The maximum size of the image is 10 million pixels
                Polygon2D concaveHull;
                using (var pathImageBitmap = DrawMesh(vertices, triangleIndices, transform))
                    concaveHull = ConcaveHull2D.CreateConcaveHull(pathImageBitmap, transform, 0.01);
                Polygon2D chPolygon;
                var isConcaveHullReduced = concaveHull.TryReduceVertexCount_MinimalAreaIncrease(maxVertices, out chPolygon, zoneValidator);
                SimplePolygon2D cvp2D = ConvexHull2D.CalculateConvexHull2D(concaveHull.Points);
                Polygon2D reducedHull;
                // Only the reduced polygon is used; the vertex count of whichever candidate is
                // chosen is checked afterwards.
                cvp2D.TryReduceVertexCount_MinimalAreaIncrease(maxVertices, out reducedHull, zoneValidator);
                var convexHull = new SimplePolygon2D(reducedHull);

                // If said that the concavehull is selfintersecting this means something went wrong during the polygon reduction
                if (!isConcaveHullReduced || chPolygon.IsSelfIntersecting())
                {
                    // The convex candidate is used when concave reduction failed or
                    // self-intersects, and below whenever the concave one covers more area.
                    encapsulation = convexHull;
                }
                else
                {
                    encapsulation = new SimplePolygon2D(chPolygon);
                    if (encapsulation.Area > convexHull.Area)
                        encapsulation = convexHull;
                }

                // Not caught by the handlers below, since AlgorithmException derives from
                // Exception directly.
                if (encapsulation.Points.Count > maxVertices)
                    throw new AlgorithmException("Unable to create a polygon that encapsulates the given path with only " + maxVertices + " vertices");
            }
            catch (ArgumentException e)
            {
                throw new AlgorithmException(e.Message, e);
            }
            catch (InvalidOperationException e)
            {
                throw new AlgorithmException(e.Message, e);
            }
            catch (ExternalException e)
            {
                // GDI+ reports failures such as bitmap or Graphics creation errors as
                // ExternalException.
                throw new AlgorithmException("Unable to create Image to write to", e);
            }

            return encapsulation;
        }

        private static Bitmap DrawMesh(IEnumerable<Vector2D> vertices, IEnumerable<int> triangleIndices, ImageWorldTransform transform)
        {
            // Red is the only channel the edge detection reads.
            var pen = new Pen(Color.Red, 2f);
            var points = transform.Transform(vertices);

            var indexList = triangleIndices.ToList();

            var image = new Bitmap(transform.ImageWidth, transform.ImageHeight, PixelFormat.Format24bppRgb);
            using (var gfx = Graphics.FromImage(image))
            {
                var trianglePoints = new Point[3];
                // Indices are consumed in triples, each naming one triangle's three vertices in
                // points.
                for (var i = 0; i < indexList.Count; i += 3)
                {
                    trianglePoints[0] = points[indexList[i]];
                    trianglePoints[1] = points[indexList[i + 1]];
                    trianglePoints[2] = points[indexList[i + 2]];
                    gfx.DrawPolygon(pen, trianglePoints);
                }
            }
            // The bitmap is returned to the caller, which disposes it after tracing.
            pen.Dispose();

            return image;
        }

    }
}
