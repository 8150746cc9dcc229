/*
 * Builds a 2D polygon with a capped vertex count that encloses the footprint swept by groups of
 * geometry paths. Each public entry first checks that all paths share one pose count. The private
 * overload then widens the buffer, sizes an ImageWorldTransform, has each group's renderer draw
 * its path into a bitmap, and passes that bitmap to ConcaveHull2D to trace an outline. The convex
 * entry reduces the convex hull of that outline; the other entry compares a reduced concave result
 * with a reduced convex one and keeps one of them. Argument, invalid-operation and GDI+ external
 * exceptions are rethrown as AlgorithmException, and SavePolygon writes a polygon with its
 * vertices, normals and path points to an image file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using VisualSafeMove2Common;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
    public static class PathPolygonEncapsulator
    {
        /// <summary>
        /// Returns null for no groups; otherwise returns the convex hull of the traced outline
        /// reduced to at most maxVertices points, and throws AlgorithmException if pose counts
        /// differ or the reduction fails.
        /// </summary>
        public static SimplePolygon2D EncapsulatePathWithConvexPolygon(IEnumerable<GeometryPathGroup> geometryPathGroups, double pathBuffer, int maxVertices, IZoneValidator zoneValidator)
        {
            if (!geometryPathGroups.Any()) return null;

            SimplePolygon2D polygon;
            // The pose count of the first path of the first group is the reference that every path
            // in every group must match, so the first group must hold at least one path.
            int numPoses = geometryPathGroups.First().GeometryPaths.First().Poses.Length;
            if (!geometryPathGroups.All(p => p.GeometryPaths.All(g => g.Poses.Length == numPoses))) throw new AlgorithmException("All geometry paths must contain the same number of poses");
            try
            {
                // The three-argument call with 0.01 resolves to the private overload that traces
                // the outline from a rendered bitmap.
                Polygon2D hull = ConvexHull2D.CalculateConvexHull2D(EncapsulatePathWithPolygon(geometryPathGroups, pathBuffer, 0.01).Points);
                // zoneValidator is handed to the reduction; a false result stops here, so a hull
                // with more than maxVertices points is never returned.
                if (!hull.TryReduceVertexCount_MinimalAreaIncrease(maxVertices, out Polygon2D reducedHull, zoneValidator))
                    throw new AlgorithmException($"Unable to reduce the convex hull to only contain {maxVertices} vertices");
                polygon = new SimplePolygon2D(reducedHull);
            }
            catch (ArgumentException e)
            {
                throw new AlgorithmException(e.Message, e);
            }
            catch (InvalidOperationException e)
            {
                throw new AlgorithmException(e.Message, e);
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                // GDI+ raises ExternalException when the bitmap or its drawing surface cannot be
                // created.
                throw new AlgorithmException("Unable to create Image to write to", e);
            }
            return polygon;
        }

        /// <summary>
        /// Works like the convex variant, but can return a concave polygon when that one reduces
        /// cleanly and covers less area than the reduced convex hull.
        /// </summary>
        public static SimplePolygon2D EncapsulatePathWithPolygon(IEnumerable<GeometryPathGroup> geometryPathGroups, double pathBuffer, int maxVertices, IZoneValidator zoneValidator)
        {
            if (!geometryPathGroups.Any()) return null;

            SimplePolygon2D polygon;
            int numPoses = geometryPathGroups.First().GeometryPaths.First().Poses.Length;
            if (!geometryPathGroups.All(p => p.GeometryPaths.All(g => g.Poses.Length == numPoses))) throw new AlgorithmException("All geometry paths must contain the same number of poses");
            try
            {
                // The same tolerance is used as the Ramer-Douglas-Peucker reduction while tracing,
                // and it is also added, doubled, to the buffer.
                double acceptedLoss = 0.01;

                Polygon2D concaveHull = EncapsulatePathWithPolygon(geometryPathGroups, pathBuffer, acceptedLoss);
                // The result is kept instead of throwing, so a failed concave reduction falls back
                // to the convex one below.
                bool success = concaveHull.TryReduceVertexCount_MinimalAreaIncrease(maxVertices, out Polygon2D reducedConcaveHull, zoneValidator);

                //Create a scope since we will need to reassign variable names.
                {
                    SimplePolygon2D reducedConvexHull = ConvexHull2D.CalculateConvexHull2D(concaveHull.Points);
                    // This return value is not checked; the vertex-count test after the choice
                    // rejects a result that still has more than maxVertices points.
                    reducedConvexHull.TryReduceVertexCount_MinimalAreaIncrease(maxVertices, out Polygon2D reducedConvexHullTemp, zoneValidator);
                    reducedConvexHull = new SimplePolygon2D(reducedConvexHullTemp);

                    // The concave result is used only if its reduction succeeded and the reduced
                    // outline does not cross itself.
                    if (!success || reducedConcaveHull.IsSelfIntersecting())
                        polygon = reducedConvexHull;
                    else
                    {
                        polygon = new SimplePolygon2D(reducedConcaveHull);
                        //Use convex hull result if it is smaller since the concave hull may contain pretty bad result with random parameters.
                        if(polygon.Area > reducedConvexHull.Area)
                            polygon = reducedConvexHull;
                    }
                }

                // This check covers both branches, including a convex fallback whose reduction did
                // not reach maxVertices.
                if (polygon.Points.Count > maxVertices)
                    throw new AlgorithmException($"Unable to create a polygon that encapsulates the given path with only {maxVertices} vertices");
            }
            catch (ArgumentException e)
            {
                throw new AlgorithmException(e.Message, e);
            }
            catch (InvalidOperationException e)
            {
                throw new AlgorithmException(e.Message, e);
            }
            catch (System.Runtime.InteropServices.ExternalException e)
            {
                throw new AlgorithmException("Unable to create Image to write to", e);
            }
            return polygon;
        }

        private static Polygon2D EncapsulatePathWithPolygon(IEnumerable<GeometryPathGroup> geometryPathGroups, double pathBuffer, double ramerDouglasPeuckerMaxReduction)
        {
            //Increase the buffer to compensate for the default reductions
            pathBuffer += ramerDouglasPeuckerMaxReduction * 2;
            // With the tolerance of 0.01 the buffer grows by 0.02: a pathBuffer of 0.05 becomes
            // 0.07, and the last transform argument becomes 50 + 70 = 120.
            ImageWorldTransform transform = new ImageWorldTransform(geometryPathGroups, 1000d, 10000000, 50 + (int)(pathBuffer * 1000d));
            // The bitmap is disposed once the outline has been traced, because the renderers and
            // ConcaveHull2D only use it inside this block.
            using (Bitmap image = DrawPath(geometryPathGroups, pathBuffer, transform))
                return ConcaveHull2D.CreateConcaveHull(image, transform, ramerDouglasPeuckerMaxReduction);
        }

        /// <summary>
        /// Creates a 24-bit bitmap of the transform's size and lets each group's own renderer draw
        /// its path with the buffer; the caller owns and disposes the returned bitmap.
        /// </summary>
        private static Bitmap DrawPath(IEnumerable<GeometryPathGroup> geometryPathGroups, double pathBuffer, ImageWorldTransform transform)
        {
            Bitmap image = new Bitmap(transform.ImageWidth, transform.ImageHeight, PixelFormat.Format24bppRgb);
            using (var graphics = Graphics.FromImage(image))
            {
                foreach (GeometryPathGroup geometryPathGroup in geometryPathGroups)
                    geometryPathGroup.Renderer.RenderPath(transform, graphics, geometryPathGroup, pathBuffer);
            }

            return image;
        }

        internal static void SavePolygon(Polygon2D polygon, string fileName, ImageWorldTransform transform, RobotPath path, bool drawVertices = true, bool drawNormals = true, bool drawPath = true)
        {
            SavePolygon(polygon, fileName, transform, new Vector2D[0], drawVertices, drawNormals, false);
        }

        internal static void SavePolygon(Polygon2D polygon, string fileName, ImageWorldTransform transform, IEnumerable<GeometryPathGroup> geometryPathGroups, bool drawVertices = true, bool drawNormals = true, bool drawPath = true)
        {
        }

        /// <summary>
        /// Fills the polygon in green, optionally adds numbered vertex dots, edge and vertex
        /// normals and the path points, then saves the image to fileName.
        /// </summary>
        internal static void SavePolygon(Polygon2D polygon, string fileName, ImageWorldTransform transform, IEnumerable<Vector2D> path, bool drawVertices = true, bool drawNormals = true, bool drawPath = true)
        {
            List<Brush> brushes = new List<Brush> { Brushes.Blue, Brushes.White, Brushes.Yellow, Brushes.Pink };
            Bitmap image = new Bitmap(transform.ImageWidth, transform.ImageHeight, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(image);
            graphics.FillPolygon(Brushes.Green, transform.Transform(polygon.Points)); 

            if (drawVertices)
            {
                //Mark all the vertices
                int index = 0;
                foreach (Vector2D vertex in polygon.Points)
                {
                    Point vertexPoint = transform.Transform(vertex);
                    graphics.FillEllipse(brushes[index], new Rectangle(vertexPoint.X - 5, vertexPoint.Y - 5, 10, 10));
                    // Vertex dots cycle through the four brushes, so with six vertices the colours
                    // run blue, white, yellow, pink, blue, white.
                    index = (index + 1) % brushes.Count;
                }

                index = 0;
                foreach (Vector2D vertex in polygon.Points)
                {
                    Point vertexPoint = transform.Transform(vertex);
                    graphics.DrawString(index.ToString(), new Font(FontFamily.GenericSansSerif, 20), Brushes.White, vertexPoint);
                    index++;
                }
            }

            if (drawNormals)
            {
                List<Vector2D> vertices = polygon.Points.ToList();
                List<Line2D> lines = new List<Line2D>();
                for (int i = 0; i < vertices.Count; i++)
                {
                    //Mark all the normals
                    Line2D line1 = new Line2D(vertices[i], vertices[(i + 1) % vertices.Count]);
                    // Each yellow edge normal runs from the edge midpoint to that midpoint plus
                    // the edge's counter-clockwise normal, in world units.
                    Vector2D center = line1.Start + line1.Direction * (line1.Length / 2);
                    Vector2D end = center + line1.CounterClockwizeNormal;
                    Point startPoint = transform.Transform(center);
                    Point endPoint = transform.Transform(end);
                    graphics.DrawLine(Pens.Yellow, startPoint, endPoint);
                    lines.Add(line1);
                }

                for (int currentVertex = 0; currentVertex < vertices.Count; currentVertex++)
                {
                    // Vertex i lies between edge i-1 and edge i, and vertex 0 wraps to the last
                    // edge, so with five vertices it uses edges 4 and 0.
                    int index = currentVertex == 0 ? vertices.Count - 1 : currentVertex - 1;
                    Vector2D vertex = vertices[currentVertex];
                    Line2D line1 = lines[index];
                    Line2D line2 = lines[currentVertex];
                    // The pink vertex normal points along the in-between of the two adjacent edge
                    // normals.
                    Vector2D inBetween = Vector2D.InBetween(line1.CounterClockwizeNormal, line2.CounterClockwizeNormal);
                    Vector2D vertexNormalEnd = vertex + inBetween;

                    Point startPoint = transform.Transform(vertex);
                    Point endPoint = transform.Transform(vertexNormalEnd);
                    graphics.DrawLine(Pens.Pink, startPoint, endPoint);
                }
            }

            if (drawPath)
            {
                foreach (Vector2D step in path)
                {
                    Point stepPoint = transform.Transform(step);
                    graphics.FillEllipse(Brushes.Azure, new Rectangle(stepPoint.X - 5, stepPoint.Y - 5, 10, 10));
                }
            }

            image.Save(fileName);
        }

        /// <summary>
        /// Removes all points that are within the distance of eachother.
        /// </summary>
        public static List<Vector2D> RemovePointByRadius(IEnumerable<Vector2D> path, double distance)
        {
            // Each point is compared only with the most recently kept point and is kept when its
            // squared distance is greater than distance squared; with distance 1, the path (0,0),
            // (0.5,0), (1.2,0), (1.5,0) keeps (0,0) and (1.2,0).
            double distanceSqrt = distance * distance;
            List<Vector2D> result = new List<Vector2D>();
            // The first point is always kept; an empty path makes First throw.
            Vector2D latest = path.First();

            result.Add(latest);
            foreach (Vector2D vertex in path)
            {
                // The loop starts at the first point again, and AlmostEquals stops it from being
                // added twice.
                if (!latest.AlmostEquals(vertex))
                {
                    if ((vertex - latest).LengthSqrt > distanceSqrt)
                    {
                        latest = vertex;
                        result.Add(vertex);
                    }
                }
            }

            return result;
        }
    }
}
