/*
 * A segment from Start to End thickened by Radius; its box spans both ends per axis, grown by
 * Radius everywhere.
 */
using ABB.Robotics.Math;
using VisualSafeMove2Common.Extensions;

namespace VisualSafeMove2Common.Geometries
{
    public class Capsule : IGeometry
    {
        public Vector3 Start { get; private set; }
        public Vector3 End { get; private set; }
        public double Radius { get; private set; }

        public Capsule(Vector3 start, Vector3 end, double radius)
        {
            Start = start;
            End = end;
            Radius = radius;
        }

        public BoundingBox GetBoundingBox()
        {
            var extent = new Vector3(Radius, Radius, Radius);
            // E.g. ends (0,0,±0.1) with radius 0.05 give (-0.05,-0.05,-0.15) to (0.05,0.05,0.15).
            return new BoundingBox(Start.ElementMin(End) - extent, Start.ElementMax(End) + extent);
        }
    }
}
