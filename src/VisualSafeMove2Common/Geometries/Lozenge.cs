/*
 * Corner points rounded by Radius; its box merges a zero-size box per point, then grows by Radius
 * on every side.
 */
using System.Collections.Generic;
using System.Linq;
using ABB.Robotics.Math;
using VisualSafeMove2Common.Extensions;

namespace VisualSafeMove2Common.Geometries
{
    public class Lozenge : IGeometry
    {
        /// <summary>
        /// The corners of the rectangle that the radius rounds.
        /// </summary>
        public IEnumerable<Vector3> Points { get; private set; }
        public double Radius { get; private set; }

        public Lozenge(IEnumerable<Vector3> points, double radius)
        {
            // ToArray runs a lazy sequence once, so later box queries see the same points.
            Points = points.ToArray();
            Radius = radius;
        }

        public BoundingBox GetBoundingBox()
        {
            var extent = new Vector3(Radius, Radius, Radius);
            // Aggregate without a seed throws for an empty point list.
            var box = Points.Select(p => new BoundingBox(p, p)).Aggregate(BoundingBoxExtensions.Merge);
            return new BoundingBox(box.min - extent, box.max + extent);
        }
    }
}
