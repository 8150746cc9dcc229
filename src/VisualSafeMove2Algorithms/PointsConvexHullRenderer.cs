/*
 * Renders the swept footprint of point geometries as a chain of filled convex hulls, one per pair
 * of consecutive poses, into the bitmap used for path encapsulation. Each hull covers the XY
 * projection of every point in every path of the group at both poses, so the z coordinate is
 * dropped. A single shared instance is exposed through Instance.
 */
using System;
using System.Drawing;
using System.Linq;
using VisualSafeMove2Common.Math;
using VisualSafeMove2Common.Geometries;
using System.Collections.Generic;
using ABB.Robotics.Math;

namespace VisualSafeMove2Algorithms
{
    public class PointsConvexHullRenderer : PathRenderer
    {
        public static readonly PointsConvexHullRenderer Instance = new PointsConvexHullRenderer();

        private PointsConvexHullRenderer()
        {
        }

        public override void RenderPath(ImageWorldTransform transform, Graphics graphics, GeometryPathGroup geometryPathGroup, double pathBuffer)
        {
            if (geometryPathGroup == null)
                throw new ArgumentNullException(nameof(geometryPathGroup));
            
            // The pose count comes from the first path; with fewer than two poses no hull is
            // drawn, and with three poses two hulls are drawn, for poses 0-1 and 1-2.
            int numPoses = geometryPathGroup.GeometryPaths.First().Poses.Length;
            List<Vector2D> points = new List<Vector2D>();
            for (int i = 0; i < numPoses - 1; i++)
            {
                points.Clear();
                foreach (GeometryPath path in geometryPathGroup.GeometryPaths)
                {
                    Matrix4 pointA = path.Poses[i];
                    Matrix4 pointB = path.Poses[i + 1];

                    foreach (IGeometry geometry in path.Geometries)
                    {
                        // Every geometry must be a PointGeometry, because any other type makes
                        // this cast throw InvalidCastException.
                        PointGeometry pointGeometry = (PointGeometry)geometry;
                        Vector3 start = pointA.MultiplyPoint(pointGeometry.Value);
                        Vector3 end = pointB.MultiplyPoint(pointGeometry.Value);

                        points.Add(new Vector2D(start.x, start.y));
                        points.Add(new Vector2D(end.x, end.y));
                    }
                }

                Pen pen = PathRenderer.DefaultPen;
                // The outline width is the buffer converted by transform.Scale, truncated to an
                // integer and raised to at least 1 pixel, so the outline drawn along the hull
                // edges widens the red area.
                pen.Width = Math.Max(1, (int)transform.Scale(pathBuffer));
                SimplePolygon2D polygon = ConvexHull2D.CalculateConvexHull2D(points);
                Point[] transformedPolygon = transform.Transform(polygon.Points);

                graphics.FillPolygon(Brushes.Red, transformedPolygon);
                graphics.DrawPolygon(pen, transformedPolygon);
                pen.Dispose();
            }
        }
    }
}
