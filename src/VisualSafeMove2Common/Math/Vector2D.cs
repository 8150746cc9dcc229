namespace VisualSafeMove2Common.Math
{
    public struct Vector2D
    {
        private const double Tolerance = 1e-9;

        public double X { get; private set; }
        public double Y { get; private set; }

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// The squared length, from the dot product with itself; no root is taken.
        /// </summary>
        public double LengthSqrt
        {
            get { return this * this; }
        }

        public double Length
        {
            get { return System.Math.Sqrt(LengthSqrt); }
        }

        public static Vector2D operator +(Vector2D a, Vector2D b)
        {
            return new Vector2D(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2D operator -(Vector2D a, Vector2D b)
        {
            return new Vector2D(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2D operator *(Vector2D a, double factor)
        {
            return new Vector2D(a.X * factor, a.Y * factor);
        }

        /// <summary>
        /// The dot product.
        /// </summary>
        public static double operator *(Vector2D a, Vector2D b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public Vector2D Normalized()
        {
            // A zero vector gives NaN components, since 1 / 0 is infinity and 0 times infinity is
            // NaN.
            return this * (1 / Length);
        }

        /// <summary>
        /// The unit normal on the right of this direction: it points out of a counter-clockwise polygon.
        /// </summary>
        public Vector2D GetCounterClockwizeNormal()
        {
            // A zero direction gives NaN, as in Normalized. Example: (1, 0) gives (0, -1).
            return new Vector2D(Y, -X).Normalized();
        }

        /// <summary>
        /// The direction halfway between two directions of the same length.
        /// </summary>
        public static Vector2D InBetween(Vector2D a, Vector2D b)
        {
            // The average is not normalized: for unit directions 90 degrees apart its length is
            // about 0.707.
            return (a + b) * 0.5;
        }

        /// <summary>
        /// The 2D cross product: positive when other lies counter-clockwise of this.
        /// </summary>
        public double Cross(Vector2D other)
        {
            return X * other.Y - Y * other.X;
        }

        public bool AlmostEquals(Vector2D other)
        {
            // Squared lengths are compared, so no root is taken; vectors closer than 1e-9 count as
            // equal.
            return (this - other).LengthSqrt < Tolerance * Tolerance;
        }
    }
}
