/*
 * Tests polygon algorithms on a unit square and regular polygons near a circle: hull, expansion,
 * vertex reduction and self-intersection; Circle spaces its points evenly counter-clockwise from
 * (radius, 0).
 */
using System.Linq;
using VisualSafeMove2Common.Math;
using Xunit;
using static VisualSafeMove2Algorithms.Tests.TestGeometry;

namespace VisualSafeMove2Algorithms.Tests
{
    public class PolygonAlgorithmTests
    {
        /// <summary>
        /// Counter-clockwise from the origin, as Polygon2D keeps it, so results compare element by
        /// element.
        /// </summary>
        private static readonly Vector2D[] Square = { new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(1, 1), new Vector2D(0, 1) };

        private static Vector2D[] Circle(int count, double radius)
        {
            return Enumerable.Range(0, count).Select(i => new Vector2D(radius * System.Math.Cos(i * 2 * System.Math.PI / count), radius * System.Math.Sin(i * 2 * System.Math.PI / count))).ToArray();
        }

        [Fact]
        public void ConvexHullDropsInteriorAndRepeatedPointsAndRunsCounterClockwise()
        {
            // The square reversed to clockwise, plus its centre, a repeat of (1,1) and an edge
            // midpoint.
            var points = Square.Reverse().Concat(new[] { new Vector2D(0.5, 0.5), new Vector2D(1, 1), new Vector2D(0.5, 0) });

            ConvexPolygon2D hull = ConvexHull2D.CalculateConvexHull2D(points);

            Assert.Equal(Square, hull.Points);
        }

        [Fact]
        public void ExpandGrowsThePolygonWhateverOrderItIsGivenIn()
        {
            foreach (var square in new[] { Square, Square.Reverse().ToArray() })
            {
                // Each corner must move 0.1 outward on both axes, e.g. (0,0) to (-0.1,-0.1), for
                // either order.
                var expanded = new Polygon2D(square).Expand(0.1);

                Assert.Equal(4, expanded.Points.Count);
                Assert.All(expanded.Points, p => Assert.True(System.Math.Abs(System.Math.Abs(p.X - 0.5) - 0.6) < 1e-9 && System.Math.Abs(System.Math.Abs(p.Y - 0.5) - 0.6) < 1e-9, p.X + ", " + p.Y));
            }
        }

        [Fact]
        public void SimplificationKeepsFewerVerticesNearTheOriginal()
        {
            var circle = new Polygon2D(Circle(100, 1));
            // The 100-gon's edges are about 0.063 long, so spacing of at least 0.2 must drop most
            // points.
            var byRadius = circle.ReduceVertexCount_Radius(0.2);
            var kept = byRadius.Points;
            Assert.All(kept, (p, i) => Assert.True((kept[(i + 1) % kept.Count] - p).Length >= 0.2));
            Assert.All(circle.Points, p => Assert.True(byRadius.Points.Min(q => (q - p).Length) < 0.2));
            // Sides of 1 exceed 0.5, so the square comes back unchanged.
            Assert.Equal(Square, new Polygon2D(Square).ReduceVertexCount_Radius(0.5).Points);

            var noisySquare = new Polygon2D(new[] { new Vector2D(0, 0), new Vector2D(0.5, 0.01), new Vector2D(1, 0), new Vector2D(1.01, 0.5), new Vector2D(1, 1), new Vector2D(0.5, 1.01), new Vector2D(0, 1) });
            // Bumps of 0.01 on three sides are under 0.05, so only the corners should remain.
            Assert.Equal(Square, noisySquare.ReduceVertexcCount_Ramer_Douglas_Peucker(0.05).Points);
        }

        [Fact]
        public void MinimalAreaReductionHoldsEveryVertexAndAsksTheValidator()
        {
            var circle = new Polygon2D(Circle(30, 1));

            // The 30-gon's area is about 3.12; eight vertices must hold all 30 points with area
            // between that and 3.3.
            Assert.True(circle.TryReduceVertexCount_MinimalAreaIncrease(8, out Polygon2D reduced, new Validator()));
            Assert.Equal(8, reduced.Points.Count);
            Assert.InRange(new SimplePolygon2D(reduced).Area, new SimplePolygon2D(circle).Area, 3.3);
            Assert.All(circle.Points, p => Assert.True(DistanceOutside(reduced, p) < 1e-9));

            // A validator refusing over 6 vertices must make the reduction go on to 6.
            Assert.True(circle.TryReduceVertexCount_MinimalAreaIncrease(8, out reduced, new Validator { MaxValidVertices = 6 }));
            Assert.Equal(6, reduced.Points.Count);

            // This overload must also hold every point, ending with 4 to 7 vertices.
            Assert.True(circle.TryReduceVertexCount_MinimalAreaIncrease(8, 0.5, out reduced, new Validator()));
            Assert.InRange(reduced.Points.Count, 4, 7);
            Assert.All(circle.Points, p => Assert.True(DistanceOutside(reduced, p) < 1e-9));

            Assert.False(circle.TryReduceVertexCount_MinimalAreaIncrease(2, out reduced, new Validator()));
            Assert.False(circle.TryReduceVertexCount_MinimalAreaIncrease(2, 0.5, out reduced, new Validator()));
        }

        [Fact]
        public void OnlyCrossingEdgesThatAreNotNeighboursMakeASelfIntersectingPolygon()
        {
            Assert.False(new Polygon2D(Square).IsSelfIntersecting());
            // Zero signed area keeps this bowtie's order; its edges (0,0)-(1,1) and (1,0)-(0,1)
            // cross.
            Assert.True(new Polygon2D(new[] { Square[0], Square[2], Square[1], Square[3] }).IsSelfIntersecting());
        }
    }
}
