/*
 * A SimplePolygon2D from points, which Polygon2D puts in counter-clockwise order.
 */
using System.Collections.Generic;

namespace VisualSafeMove2Common.Math
{
    public class ConvexPolygon2D : SimplePolygon2D
    {
        public ConvexPolygon2D(List<Vector2D> points) : base(new Polygon2D(points))
        {
        }
    }
}
