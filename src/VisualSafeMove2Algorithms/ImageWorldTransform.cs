/*
 * Maps between 2D world coordinates and pixel coordinates of an image sized to hold a region.
 * Either constructor finds the world extent, from padded points or from the X and Y of group
 * bounding boxes. CalculateScaleFactor then fixes a uniform scale, the scaled minimum corner that
 * becomes the pixel origin, and the image size. Pixels sit halfBuffer in from that origin, and the
 * image is buffer pixels larger than the scaled extent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ABB.Robotics.Math;
using VisualSafeMove2Common.Extensions;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
    public class ImageWorldTransform
    {
        public int ImageWidth { get; private set; }
        public int ImageHeight { get; private set; }

        private double minXInImageSpace, minYInImageSpace, scaleFactor;
        private readonly int halfBuffer;
        public ImageWorldTransform(IEnumerable<Vector2D> points, double pathWidth, double desiredScaleFactor, int maxImageSize, int buffer = 0)
        {
            // Integer division: a buffer of 5 gives an offset of 2, leaving 3 spare pixels on the
            // far side.
            halfBuffer = buffer / 2;
            // Pads by half the diagonal of a square of side pathWidth; for example, pathWidth 2
            // pads about 1.414 in every direction.
            var halfMaxPathWidth = Math.Sqrt(2) * pathWidth / 2;
            var maxX = points.Max(p => p.X + halfMaxPathWidth);
            var maxY = points.Max(p => p.Y + halfMaxPathWidth);
            var minX = points.Min(p => p.X - halfMaxPathWidth);
            var minY = points.Min(p => p.Y - halfMaxPathWidth);
            CalculateScaleFactor(maxX, minX, maxY, minY, desiredScaleFactor, maxImageSize, buffer);
        }

        public ImageWorldTransform(IEnumerable<GeometryPathGroup> geometryPathGroups, double desiredScaleFactor, int maxImageSize, int buffer = 0)
        {
            halfBuffer = buffer / 2;
            var bBox = CalculateBoundingBox(geometryPathGroups);
            // Only X and Y of the box are used; Z is ignored.
            CalculateScaleFactor(bBox.max.x, bBox.min.x, bBox.max.y, bBox.min.y, desiredScaleFactor, maxImageSize, buffer);
        }

        public Point Transform(Vector2D p)
        {
            // The int cast truncates, so Transform(Point) gives back the pixel's lower corner
            // rather than the original point.
            var x = (int)(p.X * scaleFactor - minXInImageSpace) + halfBuffer;
            var y = (int)(p.Y * scaleFactor - minYInImageSpace) + halfBuffer;

            return new Point(x, y);
        }

        public Vector2D Transform(Point p)
        {
            var x = ((p.X - halfBuffer + minXInImageSpace) / scaleFactor);
            var y = ((p.Y - halfBuffer + minYInImageSpace) / scaleFactor);

            return new Vector2D(x, y);
        }

        public Point[] Transform(IEnumerable<Vector2D> points)
        {
            return points.Select(Transform).ToArray();
        }

        public Vector2D[] Transform(IEnumerable<Point> points)
        {
            return points.Select(Transform).ToArray();
        }

        public double Scale(double value)
        {
            return value * scaleFactor;
        }

        public double InvertScale(double value)
        {
            return value / scaleFactor;
        }

        public static BoundingBox CalculateBoundingBox(IEnumerable<GeometryPathGroup> geometryPathGroups)
        {
            var bBox = new BoundingBox(new Vector3(double.MaxValue, double.MaxValue, double.MaxValue), new Vector3(double.MinValue, double.MinValue, double.MinValue));
            foreach (var geometryPath in geometryPathGroups)
            {
                var pathBB = geometryPath.GetBoundingBox();
                bBox = bBox.Merge(pathBB);
            }

            return bBox;
        }

        /// <summary>
        /// Calculate the scale factor with together with the min and max properties
        /// </summary>
        /// <param name="maxX"></param>
        /// <param name="minX"></param>
        /// <param name="maxY"></param>
        /// <param name="minY"></param>
        /// <param name="desiredScaleFactor"></param>
        /// <param name="maxImageSize"></param>
        /// <param name="buffer"></param>
        private void CalculateScaleFactor(double maxX, double minX, double maxY, double minY, double desiredScaleFactor, int maxImageSize, int buffer)
        {
            var diffX = maxX - minX;
            var diffY = maxY - minY;

            var aspectRatio = diffX / diffY;
            // Caps the pixel count. At this scale the width is sqrt(maxImageSize * diffX / diffY)
            // and the height is sqrt(maxImageSize * diffY / diffX), whose product is maxImageSize.
            // For example, diffX 4, diffY 1 and maxImageSize 10,000,000 give about 1581 pixels per
            // unit, an image of roughly 6324 × 1581.
            var maxScaleFactor = Math.Sqrt(maxImageSize * aspectRatio) / (maxX - minX);

            // desiredScaleFactor is used only while it keeps the image within maxImageSize.
            scaleFactor = Math.Min(desiredScaleFactor, maxScaleFactor);

            var maxXTransformed = maxX * scaleFactor;
            var maxYTransformed = maxY * scaleFactor;

            minXInImageSpace = minX * scaleFactor;
            minYInImageSpace = minY * scaleFactor;

            ImageWidth = (int)(maxXTransformed - minXInImageSpace) + buffer;
            ImageHeight = (int)(maxYTransformed - minYInImageSpace) + buffer;
        }
    }
}
