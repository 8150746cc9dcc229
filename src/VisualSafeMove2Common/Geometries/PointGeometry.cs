/*
 * A single point whose box has zero size: min and max are both the point.
 */
using ABB.Robotics.Math;

namespace VisualSafeMove2Common.Geometries
{
    public class PointGeometry : IGeometry
    {
        public Vector3 Value { get; private set; }

        public PointGeometry(Vector3 value)
        {
            Value = value;
        }

        public BoundingBox GetBoundingBox()
        {
            return new BoundingBox(Value, Value);
        }
    }
}
