/*
 * Adds Area, the shoelace area, non-negative since Polygon2D keeps vertices counter-clockwise.
 */
namespace VisualSafeMove2Common.Math
{
    public class SimplePolygon2D : Polygon2D
    {
        public double Area
        {
            get { return SignedArea(Points); }
        }

        public SimplePolygon2D(Polygon2D polygon) : base(polygon.Points)
        {
        }
    }
}
