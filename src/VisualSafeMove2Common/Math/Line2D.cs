namespace VisualSafeMove2Common.Math
{
    public class Line2D
    {
        public Vector2D Start { get; private set; }
        public Vector2D Direction { get; private set; }
        public double Length { get; private set; }

        public Vector2D CounterClockwizeNormal
        {
            get { return Direction.GetCounterClockwizeNormal(); }
        }

        /// <summary>
        /// Direction is a unit vector, so Length is stored separately.
        /// </summary>
        public Line2D(Vector2D start, Vector2D end)
        {
            Start = start;
            Length = (end - start).Length;
            Direction = (end - start).Normalized();
        }

        /// <summary>
        /// The distance from the point to this line, extended both ways.
        /// </summary>
        public double PerpendicularDistance(Vector2D point)
        {
            // The cross product with a unit direction is the signed distance. The sign, which
            // tells the side, is dropped.
            return System.Math.Abs(Direction.Cross(point - Start));
        }

        /// <summary>
        /// Where this line and the other, both extended, cross; dist is how far along this line from its start.
        /// </summary>
        public bool Intersects(Line2D other, out Vector2D intersection, out double dist, out bool parallel)
        {
            double denominator = Direction.Cross(other.Direction);
            // The cross product of two unit directions is the sine of their angle, so 1e-12 treats
            // near-parallel lines as parallel.
            parallel = System.Math.Abs(denominator) < 1e-12;
            // Measured along a unit direction, so dist is in world units; it is negative when the
            // crossing lies behind Start.
            dist = parallel ? double.PositiveInfinity : (other.Start - Start).Cross(other.Direction) / denominator;
            intersection = parallel ? default(Vector2D) : Start + Direction * dist;
            return !parallel;
        }

        /// <summary>
        /// Whether the segment p1-p2 crosses the segment p3-p4.
        /// </summary>
        public static bool Intersects(Vector2D p1, Vector2D p2, Vector2D p3, Vector2D p4)
        {
            double d1 = (p4 - p3).Cross(p1 - p3);
            double d2 = (p4 - p3).Cross(p2 - p3);
            double d3 = (p2 - p1).Cross(p3 - p1);
            double d4 = (p2 - p1).Cross(p4 - p1);
            // The strict comparisons mean touching end points and collinear overlaps do not count.
            return d1 * d2 < 0 && d3 * d4 < 0;
        }
    }
}
