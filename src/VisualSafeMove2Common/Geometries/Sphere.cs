/*
 * A ball at Center whose box is Center minus and plus Radius per axis; radius 0.05 at the origin
 * gives ±0.05.
 */
using ABB.Robotics.Math;

namespace VisualSafeMove2Common.Geometries
{
    public class Sphere : IGeometry
    {
        public Vector3 Center { get; private set; }
        public double Radius { get; private set; }

        public Sphere(Vector3 center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public BoundingBox GetBoundingBox()
        {
            var extent = new Vector3(Radius, Radius, Radius);
            return new BoundingBox(Center - extent, Center + extent);
        }
    }
}
