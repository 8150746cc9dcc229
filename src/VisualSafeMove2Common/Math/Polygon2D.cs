/*
 * Keeps a closed polygon's vertices counter-clockwise, reversing them on negative shoelace area;
 * IsSelfIntersecting tests each pair of non-adjacent edges with Line2D's crossing test.
 */
using System.Collections.Generic;
using System.Linq;

namespace VisualSafeMove2Common.Math
{
    /// <summary>
    /// A polygon whose vertices run counter-clockwise, whatever order they are given in.
    /// </summary>
    public class Polygon2D
    {
        public IReadOnlyList<Vector2D> Points { get; private set; }

        public Polygon2D(IEnumerable<Vector2D> points)
        {
            var list = points.ToList();
            // E.g. (0,0),(0,1),(1,1),(1,0) has signed area -1 and is reversed; zero area keeps the
            // given order.
            if (SignedArea(list) < 0)
                list.Reverse();
            Points = list;
        }

        /// <summary>
        /// Whether two edges that are not neighbours cross.
        /// </summary>
        public bool IsSelfIntersecting()
        {
            int count = Points.Count;
            for (int i = 0; i < count; i++)
            {
                // j from i+2 skips the neighbour edge; the first and last edges also meet, so that
                // pair is skipped.
                for (int j = i + 2; j < count; j++)
                {
                    if (i == 0 && j == count - 1)
                        continue;

                    // Edges that merely touch give no strict sign change, so they do not count.
                    if (Line2D.Intersects(Points[i], Points[i + 1], Points[j], Points[(j + 1) % count]))
                        return true;
                }
            }

            return false;
        }

        protected static double SignedArea(IReadOnlyList<Vector2D> points)
        {
            double doubleArea = 0;
            for (int i = 0; i < points.Count; i++)
                doubleArea += points[i].Cross(points[(i + 1) % points.Count]);

            return doubleArea / 2;
        }
    }
}
