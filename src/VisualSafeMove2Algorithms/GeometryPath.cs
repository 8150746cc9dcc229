/*
 * Pairs poses with geometries and computes the axis-aligned world box they cover. Every corner of
 * every geometry's own bounding box is moved by every pose, and the element-wise minimum and
 * maximum are kept. Both inputs are copied into arrays at construction.
 */
using ABB.Robotics.Math;
using System.Collections.Generic;
using System.Linq;
using VisualSafeMove2Common.Extensions;
using VisualSafeMove2Common.Geometries;

namespace VisualSafeMove2Algorithms
{
    public class GeometryPath
    {
        private readonly IGeometry[] geometries;

        public Matrix4[] Poses { get; private set; }

        public IEnumerable<IGeometry> Geometries
        {
            get { return geometries; }
        }

        public GeometryPath(IEnumerable<Matrix4> poses, IEnumerable<IGeometry> geometries)
        {
            this.geometries = geometries.ToArray();
            Poses = poses.ToArray();
        }

        public BoundingBox GetBoundingBox()
        {
            var min = new Vector3(double.MaxValue, double.MaxValue, double.MaxValue);
            var max = new Vector3(double.MinValue, double.MinValue, double.MinValue);
            // Corners are gathered once and reused for each pose, so the loop performs poses ×
            // corners transforms.
            var corners = new List<Vector3>();
            foreach (var geometry in geometries)
            {
                var geometryBB = geometry.GetBoundingBox();
                corners.AddRange(geometryBB.GetBoundingBoxPoints());
            }

            // With no poses or no geometries, min stays at double.MaxValue and max at
            // double.MinValue.
            foreach (var pose in Poses)
            {
                foreach (var corner in corners)
                {
                    var transformed = pose.MultiplyPoint(corner);
                    min = min.ElementMin(transformed);
                    max = max.ElementMax(transformed);
                }
            }

            return new BoundingBox(min, max);
        }
    }
}
