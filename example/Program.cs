/*
 * Sweeps a capsule along an L-shaped path of five poses, asks PathPolygonEncapsulator for a simple
 * polygon around that path, and prints the polygon's vertices and area. SelfIntersectionValidator
 * is handed to the encapsulator as its IZoneValidator.
 */
using System;
using System.Linq;
using ABB.Robotics.Math;
using VisualSafeMove2Algorithms;
using VisualSafeMove2Common;
using VisualSafeMove2Common.Geometries;
using VisualSafeMove2Common.Math;

namespace Example
{
    /// <summary>
    /// The caller's zone validator: it refuses a self-intersecting polygon.
    /// </summary>
    public class SelfIntersectionValidator : IZoneValidator
    {
        public ValidationStatus Validate(Polygon2D polygon, out string errorDescription)
        {
            errorDescription = polygon.IsSelfIntersecting() ? "The polygon intersects itself" : null;
            // The status is derived from the message, so the two outputs always agree: any
            // non-null description means Invalid.
            return errorDescription == null ? ValidationStatus.Valid : ValidationStatus.Invalid;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // A capsule of radius 0.05 along x, moved along an L: 1 m in x, then 1 m in y.
            var capsule = new Capsule(new Vector3(-0.1, 0, 0), new Vector3(0.1, 0, 0), 0.05);
            // The points are 0.5 m apart and run from the origin to (1,0,0), then to (1,1,0), so
            // the corner is the third pose.
            var poses = new[] { new Vector3(0, 0, 0), new Vector3(0.5, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0.5, 0), new Vector3(1, 1, 0) }
                .Select(t => new Matrix4(t));
            // The group holds one path carrying the one capsule, and it is the only group given to
            // the encapsulator.
            var group = new GeometryPathGroup(SSVRenderer.Instance, new[] { new GeometryPath(poses, new IGeometry[] { capsule }) });

            SimplePolygon2D polygon = PathPolygonEncapsulator.EncapsulatePathWithPolygon(new[] { group }, 0.02, 8, new SelfIntersectionValidator());

            Console.WriteLine("Polygon around the capsule's path, " + polygon.Points.Count + " vertices:");
            foreach (var p in polygon.Points)
                Console.WriteLine("  ({0:F3}, {1:F3})", p.X, p.Y);
            Console.WriteLine("Area: {0:F4} m2", polygon.Area);
        }
    }
}
