/*
 * Bundles several geometry paths with the renderer that draws them, and merges the paths' bounding
 * boxes into one.
 */
using ABB.Robotics.Math;
using System.Collections.Generic;
using System.Linq;
using VisualSafeMove2Common.Extensions;

namespace VisualSafeMove2Algorithms
{
    public class GeometryPathGroup
    {
        public PathRenderer Renderer { get; private set; }
        public IEnumerable<GeometryPath> GeometryPaths { get; private set; }

        public GeometryPathGroup(PathRenderer renderer, IEnumerable<GeometryPath> geometryPaths)
        {
            // The paths are copied into an array, so the group keeps a fixed list.
            GeometryPaths = geometryPaths.ToArray();
            Renderer = renderer;
        }

        public BoundingBox GetBoundingBox()
        {
            // First() throws InvalidOperationException when the group has no paths.
            var bb = GeometryPaths.First().GetBoundingBox();
            foreach (var pg in GeometryPaths.Skip(1))
                bb = bb.Merge(pg.GetBoundingBox());
            return bb;
        }
    }
}
