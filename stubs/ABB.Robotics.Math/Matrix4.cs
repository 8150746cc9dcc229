// Stand-in for the robot maker's ABB.Robotics.Math library: only the members this product calls.
// A pose made from a translation alone, which is all its callers build.
namespace ABB.Robotics.Math
{
    public struct Matrix4
    {
        private readonly Vector3 translation;

        public Matrix4(Vector3 translation)
        {
            this.translation = translation;
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            return point + translation;
        }
    }
}
