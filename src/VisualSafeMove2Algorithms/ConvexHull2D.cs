/*
 * Computes the convex hull of 2D points with the monotone chain method. Points are sorted by X
 * then Y, and a lower chain is built left to right and an upper chain right to left. Each chain
 * pops its last point while the turn to the next point is zero or negative, and the two chains are
 * joined into a ConvexPolygon2D.
 */
using System.Collections.Generic;
using System.Linq;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
    public static class ConvexHull2D
    {
        public static ConvexPolygon2D CalculateConvexHull2D(IEnumerable<Vector2D> points)
        {
            var sortedPoints = new List<Vector2D>(points);
            int numberOfPoints = sortedPoints.Count;
            int k = 0;
            // Each point is pushed at most once per chain, so 2n slots are enough.
            var hull = new Vector2D[numberOfPoints * 2];

            sortedPoints.Sort(new LexicographicalComparer());

            // Build lower hull
            for (int i = 0; i < numberOfPoints; i++)
            {
                while (k >= 2 && Cross(hull[k - 2], hull[k - 1], sortedPoints[i]) <= 0)
                    k--;
                hull[k++] = sortedPoints[i];
            }

            // Build upper hull
            for (int i = numberOfPoints - 2, t = k + 1; i >= 0; i--)
            {
                // t = k + 1 keeps popping in the upper chain from reaching back into the finished
                // lower chain.
                while (k >= t && Cross(hull[k - 2], hull[k - 1], sortedPoints[i]) <= 0)
                    k--;
                hull[k++] = sortedPoints[i];
            }

            // The upper chain ends on the first sorted point again, so that duplicate last entry
            // is dropped.
            return new ConvexPolygon2D(new List<Vector2D>(hull.Take(k - 1)));
        }

        private static double Cross(Vector2D origin, Vector2D a, Vector2D b)
        {
            var oa = a - origin;
            var ob = b - origin;

            return oa.Cross(ob);
        }

        private class LexicographicalComparer : IComparer<Vector2D>
        {
            public int Compare(Vector2D x, Vector2D y)
            {
                if (LessThanLexicographical(x, y))
                    return -1;
                if (!LessThanLexicographical(y, x))
                    return 0;
                return 1;
            }

            private static bool LessThanLexicographical(Vector2D p1, Vector2D p2)
            {
                return p1.X < p2.X || (p1.X == p2.X && p1.Y < p2.Y);
            }
        }
    }
}
