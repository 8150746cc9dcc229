/*
 * Checks that each encapsulation algorithm wraps an L tightly: a painted bitmap, a triangle mesh
 * and geometries swept along LPath must give polygons that hold the L yet leave its notch open;
 * further tests cover the convex variant, refused inputs and thinning a path by radius.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using ABB.Robotics.Math;
using VisualSafeMove2Common.Geometries;
using VisualSafeMove2Common.Math;
using Xunit;
using static VisualSafeMove2Algorithms.Tests.TestGeometry;

namespace VisualSafeMove2Algorithms.Tests
{
    public class PathEncapsulationTests
    {
        // Beside the inner corner of LPath: inside its hull, outside the swept L.
        private static readonly Vector2D Notch = new Vector2D(0.55, 0.45);
        /// <summary>
        /// A 2-by-2 square missing its top-right unit square, counter-clockwise from the origin.
        /// </summary>
        private static readonly Vector2D[] LShape = { new Vector2D(0, 0), new Vector2D(2, 0), new Vector2D(2, 1), new Vector2D(1, 1), new Vector2D(1, 2), new Vector2D(0, 2) };

        /// <summary>
        /// Inside points may lie at most maxCut outside; notch must lie over 0.1 outside, so a
        /// polygon bridging the notch fails.
        /// </summary>
        private static void AssertFollowsL(Polygon2D polygon, IEnumerable<Vector2D> inside, Vector2D notch, double maxCut)
        {
            Assert.All(inside, p => Assert.True(DistanceOutside(polygon, p) <= maxCut, p.X + ", " + p.Y + " outside"));
            Assert.True(DistanceOutside(polygon, notch) > 0.1, "the polygon fills the notch of the L");
        }

        [Fact]
        public void ConcaveHullOfADrawnShapeFollowsIt()
        {
            var transform = new ImageWorldTransform(LShape, 0, 100, 1000000, 10);
            var image = new Bitmap(transform.ImageWidth, transform.ImageHeight, PixelFormat.Format24bppRgb);
            // The L is painted in image coordinates; the hull is read back from the bitmap.
            using (var graphics = Graphics.FromImage(image))
                graphics.FillPolygon(Brushes.Red, transform.Transform(LShape));

            var hull = ConcaveHull2D.CreateConcaveHull(image, transform, 0.01);

            // Corners of the L may fall up to 0.05 outside; (1.5, 1.5) in the notch must stay
            // clear.
            AssertFollowsL(hull, LShape, new Vector2D(1.5, 1.5), 0.05);
        }

        [Fact]
        public void MeshPolygonFollowsTheMeshOutline()
        {
            var vertices = new[] { new Vector2D(0, 0), new Vector2D(1, 0), new Vector2D(2, 0), new Vector2D(0, 1), new Vector2D(1, 1), new Vector2D(2, 1), new Vector2D(0, 2), new Vector2D(1, 2) };
            // Two triangles per unit square at (0,0), (1,0) and (0,1), so the mesh is the same L.
            var triangles = new[] { 0, 1, 4, 0, 4, 3, 1, 2, 5, 1, 5, 4, 3, 4, 7, 3, 7, 6 };

            var polygon = MeshEncapsulator.CreateConcaveHull(vertices, triangles, 8, new Validator());

            Assert.InRange(polygon.Points.Count, 3, 8);
            AssertFollowsL(polygon, vertices, new Vector2D(1.5, 1.5), 0.05);
        }

        public static IEnumerable<object[]> SweptGeometries()
        {
            // A 0.1-wide square around the origin at z = 0, used as lozenge corners and as four
            // point geometries.
            var corners = new[] { new Vector3(-0.05, -0.05, 0), new Vector3(0.05, -0.05, 0), new Vector3(0.05, 0.05, 0), new Vector3(-0.05, 0.05, 0) };
            // The reach is the geometry's own plus half of the pen, which is widened by the path buffer 0.1 and 0.02 for the thinning.
            yield return new object[] { SSVRenderer.Instance, new IGeometry[] { new Sphere(new Vector3(), 0.05) }, 0.05 + 0.06 };
            yield return new object[] { SSVRenderer.Instance, new IGeometry[] { new Capsule(new Vector3(0, 0, -0.1), new Vector3(0, 0, 0.1), 0.05) }, 0.05 + 0.06 };
            // Lozenge corners stick out 0.05 and the radius adds 0.1, so its own reach is 0.15,
            // 0.21 with the pen.
            yield return new object[] { SSVRenderer.Instance, new IGeometry[] { new Lozenge(corners, 0.1) }, 0.05 + 0.1 + 0.06 };
            yield return new object[] { PointsConvexHullRenderer.Instance, corners.Select(c => new PointGeometry(c)).ToArray(), 0.05 + 0.06 };
        }

        [Theory]
        [MemberData(nameof(SweptGeometries))]
        public void SweptPathPolygonReachesAroundTheWholePath(PathRenderer renderer, IGeometry[] geometries, double reach)
        {
            // One group sweeps all geometries along LPath; 9 matches the vertex bound asserted
            // next.
            var polygon = PathPolygonEncapsulator.EncapsulatePathWithPolygon(new[] { Sweep(renderer, LPath, geometries) }, 0.1, 9, new Validator());

            Assert.InRange(polygon.Points.Count, 3, 9);
            AssertFollowsL(polygon, LPath, Notch, 0);
            var sides = new[] { new Vector2D(reach, 0), new Vector2D(-reach, 0), new Vector2D(0, reach), new Vector2D(0, -reach) };
            // 5 poses times 4 offsets gives 20 points, each under 0.02 outside.
            Assert.All(LPath.SelectMany(p => sides.Select(side => p + side)), p => Assert.True(DistanceOutside(polygon, p) < 0.02, p.X + ", " + p.Y + " outside"));
            // LPath as a polygon is the triangle (0,0),(1,0),(1,1); vertices stay within reach +
            // 0.1 of it.
            Assert.All(polygon.Points, p => Assert.True(DistanceOutside(new Polygon2D(LPath), p) < reach + 0.1));
        }

        [Fact]
        public void ConvexPathPolygonHoldsTheWholeHull()
        {
            var group = Sweep(SSVRenderer.Instance, LPath, new Sphere(new Vector3(), 0.05));

            var polygon = PathPolygonEncapsulator.EncapsulatePathWithConvexPolygon(new[] { group }, 0.1, 6, new Validator());

            Assert.InRange(polygon.Points.Count, 3, 6);
            // Unlike the concave results, the convex one must hold the notch too, with no
            // tolerance.
            Assert.All(LPath.Append(Notch), p => Assert.True(DistanceOutside(polygon, p) == 0));
            Assert.False(polygon.IsSelfIntersecting());
        }

        [Fact]
        public void EncapsulationRefusesWhatItCannotDo()
        {
            // A full sweep, a two-pose sweep from (0,0) to (0.5,0), and bare points along the
            // whole L.
            var sphere = Sweep(SSVRenderer.Instance, LPath, new Sphere(new Vector3(), 0.05));
            var shortPath = Sweep(SSVRenderer.Instance, LPath.Take(2).ToArray(), new Sphere(new Vector3(), 0.05));
            var points = Sweep(SSVRenderer.Instance, LPath, new PointGeometry(new Vector3()));

            Assert.Null(PathPolygonEncapsulator.EncapsulatePathWithPolygon(new GeometryPathGroup[0], 0.1, 8, new Validator()));
            // The next three must throw: mixed 5- and 2-pose groups, a sweep of bare points, and a
            // 2-vertex limit.
            Assert.Throws<AlgorithmException>(() => PathPolygonEncapsulator.EncapsulatePathWithPolygon(new[] { sphere, shortPath }, 0.1, 8, new Validator()));
            Assert.Throws<AlgorithmException>(() => PathPolygonEncapsulator.EncapsulatePathWithPolygon(new[] { points }, 0.1, 8, new Validator()));
            Assert.Throws<AlgorithmException>(() => PathPolygonEncapsulator.EncapsulatePathWithConvexPolygon(new[] { sphere }, 0.1, 2, new Validator()));
        }

        [Fact]
        public void RemovePointByRadiusKeepsPointsFartherApartThanTheRadius()
        {
            var path = new[] { 0, 0, 0.05, 0.2, 0.25, 0.5 }.Select(x => new Vector2D(x, 0));

            // 0 is kept, so the repeat and 0.05 within 0.1 of it drop; 0.2 is kept, 0.25 drops,
            // 0.5 is kept.
            Assert.Equal(new[] { 0, 0.2, 0.5 }.Select(x => new Vector2D(x, 0)), PathPolygonEncapsulator.RemovePointByRadius(path, 0.1));
        }
    }
}
