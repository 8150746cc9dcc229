// Stand-in for the robot maker's ABB.Robotics.Math library: only the members this product calls.
namespace ABB.Robotics.Math
{
    public struct Vector3
    {
        public double x;
        public double y;
        public double z;

        public Vector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, double factor)
        {
            return new Vector3(a.x * factor, a.y * factor, a.z * factor);
        }

        public double Dot(Vector3 other)
        {
            return x * other.x + y * other.y + z * other.z;
        }

        public double Length()
        {
            return System.Math.Sqrt(Dot(this));
        }

        public void Normalize()
        {
            this = this * (1 / Length());
        }
    }
}
