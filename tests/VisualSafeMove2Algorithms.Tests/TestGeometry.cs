/*
 * Helpers shared by the algorithm tests: DistanceOutside measures how far a point lies outside a
 * polygon, Sweep turns 2D points into translation poses carrying the given geometries, and
 * Validator rejects polygons only by vertex count.
 */
using System.Linq;
using ABB.Robotics.Math;
using VisualSafeMove2Common;
using VisualSafeMove2Common.Geometries;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms.Tests
{
    public static class TestGeometry
    {
        /// <summary>
        /// How far the point lies outside the polygon: 0 inside, else its distance to the nearest edge.
        /// </summary>
        public static double DistanceOutside(Polygon2D polygon, Vector2D point)
        {
            var p = polygon.Points;
            bool inside = false;
            // An empty polygon leaves this at MaxValue.
            double distance = double.MaxValue;
            for (int i = 0, j = p.Count - 1; i < p.Count; j = i++)
            {
                // Even-odd ray cast toward +x; the strict > counts a vertex at point.Y for one
                // edge only.
                if ((p[i].Y > point.Y) != (p[j].Y > point.Y) && point.X < p[i].X + (point.Y - p[i].Y) * (p[j].X - p[i].X) / (p[j].Y - p[i].Y))
                    inside = !inside;
                var edge = p[j] - p[i];
                // Clamping t keeps the nearest point on the segment: point (2,0) against the edge
                // from (0,0) to (1,0) gives t = 1, distance 1.
                var t = System.Math.Max(0, System.Math.Min(1, (point - p[i]) * edge / edge.LengthSqrt));
                distance = System.Math.Min(distance, (point - (p[i] + edge * t)).Length);
            }
            // A point exactly on an edge may test outside, but then its distance is 0.
            return inside ? 0 : distance;
        }

        /// <summary>
        /// Translations along an L: from (0,0) to (1,0), then to (1,1).
        /// </summary>
        public static readonly Vector2D[] LPath = { new Vector2D(0, 0), new Vector2D(0.5, 0), new Vector2D(1, 0), new Vector2D(1, 0.5), new Vector2D(1, 1) };

        public static GeometryPathGroup Sweep(PathRenderer renderer, Vector2D[] path, params IGeometry[] geometries)
        {
            var poses = path.Select(t => new Matrix4(new Vector3(t.X, t.Y, 0)));
            return new GeometryPathGroup(renderer, new[] { new GeometryPath(poses, geometries) });
        }

        public class Validator : IZoneValidator
        {
            /// <summary>
            /// The default accepts any count.
            /// </summary>
            public int MaxValidVertices = int.MaxValue;

            public ValidationStatus Validate(Polygon2D polygon, out string errorDescription)
            {
                errorDescription = "too many vertices";
                return polygon.Points.Count <= MaxValidVertices ? ValidationStatus.Valid : ValidationStatus.Invalid;
            }
        }
    }
}
