/*
 * Combines and unpacks axis-aligned boxes; Merge takes per-axis minima of the min corners and
 * maxima of the max corners, so box order does not matter.
 */
using System.Collections.Generic;
using ABB.Robotics.Math;

namespace VisualSafeMove2Common.Extensions
{
    public static class BoundingBoxExtensions
    {
        /// <summary>
        /// The box around both boxes.
        /// </summary>
        public static BoundingBox Merge(this BoundingBox box, BoundingBox other)
        {
            return new BoundingBox(box.min.ElementMin(other.min), box.max.ElementMax(other.max));
        }

        public static IEnumerable<Vector3> GetBoundingBoxPoints(this BoundingBox box)
        {
            // Yields eight corners, x outermost, min first; a flat box repeats corners.
            foreach (var x in new[] { box.min.x, box.max.x })
                foreach (var y in new[] { box.min.y, box.max.y })
                    foreach (var z in new[] { box.min.z, box.max.z })
                        yield return new Vector3(x, y, z);
        }
    }
}
