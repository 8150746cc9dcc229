/*
 * Turns a raster image of a drawn shape into a world-space polygon. EdgeDetection marks
 * red-channel transitions along every row and column, and PolygonFromEdgeImage walks the marked
 * pixels from one edge pixel until it can close the loop back at that pixel. The traced pixel
 * points are mapped to world coordinates through the supplied ImageWorldTransform, and the polygon
 * is then thinned by two vertex-reduction passes. Both image steps accept only 24-bit RGB bitmaps.
 * They read pixels from a managed copy of the locked bitmap bytes, where each pixel is three bytes
 * in blue, green, red order and rows are Stride bytes apart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using VisualSafeMove2Common.Extensions;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
    public class ConcaveHull2D
    {
        /// <summary>
        /// This function uses edge detection in the image, and then fit a polygon to the detected edges.
        /// Current impelentation is single threaded.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="transform"></param>
        /// <param name="ramerDouglasPeuckerMaxReduction"></param>
        /// <returns></returns>
        public static Polygon2D CreateConcaveHull(Bitmap image, ImageWorldTransform transform, double ramerDouglasPeuckerMaxReduction)
        {
            // The edge image is only needed for tracing and is disposed as soon as the outline has
            // been read and converted to world coordinates.
            Polygon2D polygon;
            using (var edgeImage = EdgeDetection(image))
                polygon = PolygonFromEdgeImage(edgeImage, transform);
            // The first pass uses a fixed 0.1 argument; the caller's value only controls the
            // Ramer-Douglas-Peucker pass that follows.
            var reducedVertexCountPolygon = polygon.ReduceVertexCount_Radius(0.1);
            var reducedArea = reducedVertexCountPolygon.ReduceVertexcCount_Ramer_Douglas_Peucker(ramerDouglasPeuckerMaxReduction);

            return reducedArea;
        }

        /// <summary>
        /// This function uses an edge detected image (only with black and white pixels) to find a polygon.
        /// Restrictions: - Only one continous line of edges, forkes are not allowed.
        /// - The plygon in edgeImge must end up in the same pixel as it starts from
        /// </summary>
        /// <param name="edgeImage"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        private static Polygon2D PolygonFromEdgeImage(Bitmap edgeImage, ImageWorldTransform transform)
        {
            if (edgeImage.PixelFormat != PixelFormat.Format24bppRgb)
                throw new InvalidOperationException("Cannot perform edge detect on images that has other formats than Format24bppRgb");

            // The bytes are copied out once so the bitmap can be unlocked straight away, and all
            // later reads use the managed array. Rows are addressed by Stride because GDI+ pads
            // each row to a multiple of four bytes. For example, a 101-pixel row holds 303 bytes
            // of colour but has a 304-byte stride.
            BitmapData sourceData = edgeImage.LockBits(new Rectangle(0, 0, edgeImage.Width, edgeImage.Height),
                        ImageLockMode.ReadOnly, edgeImage.PixelFormat);

            byte[] sourcePixelData = new byte[Math.Abs(sourceData.Stride) * edgeImage.Height];

            Marshal.Copy(sourceData.Scan0, sourcePixelData, 0, sourcePixelData.Length);

            edgeImage.UnlockBits(sourceData);

            bool foundStartPoint = false;
            int startPointX = 0;
            int startPointY = 0;

            int width = edgeImage.Width;
            int height = edgeImage.Height;

            int sIdx = 0;
            int idx = 0;
            // Three bytes per pixel, with red at offset 2 of each B, G, R triple. Only red is
            // tested because EdgeDetection writes its marks into red alone.
            int offset = 3;
            int redColorOffset = 2;

            // First find an edge pixel
            for (int yIdx = 0; yIdx < height; yIdx++)
            {
                idx = 0;
                for (int xIdx = 0; xIdx < width; xIdx++)
                {
                    int pixelOffset = sIdx + idx;
                    // B, G, R
                    if (sourcePixelData[pixelOffset + redColorOffset] != 0)
                    {
                        // The scan does not stop at the first hit, so the start point ends up as
                        // the last edge pixel in row-major order: the right-most one on the row
                        // with the largest y that contains an edge.
                        foundStartPoint = true;
                        startPointX = xIdx;
                        startPointY = yIdx;
                    }
                    idx += offset;
                }
                // Advancing by Stride rather than width * 3 skips the row padding bytes.
                sIdx += sourceData.Stride;
            }
            if (!foundStartPoint)
                throw new InvalidOperationException("The image does not contain any edge");

            // Pixels are keyed by y * width + x. A pixel stays in this set even when backtracking
            // drops it from the vertex list, so dead ends are not re-entered. Every round either
            // adds a new pixel, removes a vertex or jumps to the start, which keeps the walk
            // finite.
            HashSet<int> visited = new HashSet<int>();
            var vertices = new List<Point>(width);
            vertices.Add(new Point(startPointX, startPointY));
            int startPointIndex = startPointY * width + startPointX;
            // Index into vertices of the pixel being extended. It normally points at the last
            // entry and is set to 0 only to jump back to the start pixel.
            int currentVertex = 0;

            // Search that continous line
            bool endNotFound = true;
            bool foundNext = false;
            bool isEndAvailable = false;
            int nextX = 0;
            int nextY = 0;
            while (endNotFound)
            {
                var vertex = vertices[currentVertex];
                var vertexPointIndex = vertex.Y * width + vertex.X;
                visited.Add(vertexPointIndex);

                foundNext = false;
                isEndAvailable = false;
                nextX = 0;
                nextY = 0;
                // Neighbours are tried row by row from the upper-left, and the first unvisited
                // edge pixel in that order wins. The centre cell is always already visited and
                // only matters for the start-index test.
                for (int searchY = -1; searchY < 2; searchY++)
                {
                    for (int searchX = -1; searchX < 2; searchX++)
                    {
                        var newX = vertex.X + searchX;
                        var newY = vertex.Y + searchY;
                        var idxChecked = newY * width + newX;

                        // This test comes before the bounds and visited checks so that the already
                        // visited start pixel still counts as reachable. At the start pixel
                        // itself, its own index lies in the 3x3 block, so there the flag is always
                        // true.
                        isEndAvailable = isEndAvailable || (idxChecked == startPointIndex);
                        if (newX < 0 || newX >= width || newY < 0 || newY >= height || visited.Contains(idxChecked)) continue;
                        // Byte offset of the neighbour: the row is reached via Stride and the
                        // column via three bytes per pixel.
                        var searchStartIdx = newY * sourceData.Stride + newX * offset;
                        // B, G, R
                        if (sourcePixelData[searchStartIdx + redColorOffset] != 0)
                        {
                            foundNext = true;
                            nextX = newX;
                            nextY = newY;
                            break;
                        }
                    }

                    if (foundNext)
                        break;
                }

                if (foundNext)
                {
                    vertices.Add(new Point(nextX, nextY));
                    currentVertex = vertices.Count - 1;
                }
                else if (isEndAvailable)
                {
                    // No unvisited neighbour, but the start is adjacent. If this is the start, the
                    // loop is closed and tracing stops. Otherwise the walk jumps to vertex 0; on
                    // the next round it either continues from the start into unvisited pixels or
                    // ends there.
                    if (vertexPointIndex == startPointIndex)
                    {
                        endNotFound = false;
                    }
                    else
                    {
                        currentVertex = 0;
                    }
                }
                else
                {
                    // Dead end: drop this pixel and resume from its predecessor, while it stays in
                    // visited. The start vertex is never removed here, because at the start
                    // isEndAvailable is always true.
                    vertices.RemoveAt(vertices.Count - 1);
                    currentVertex = vertices.Count - 1;
                }
            }

            // Fewer than three pixels enclose no area. For example, a single isolated edge pixel
            // closes immediately with one vertex.
            if (vertices.Count < 3)
                throw new AlgorithmException("Unable to find polygon in edge image");

            return new Polygon2D(transform.Transform(vertices));
        }

        /// <summary>
        /// This function iterates through an image and detect edges, then it sets the color of the edges to white and the rest to black.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private static Bitmap EdgeDetection(Bitmap image)
        {
            if (image.PixelFormat != PixelFormat.Format24bppRgb)
                throw new InvalidOperationException("Cannot perform edge detect on images that has other formats than Format24bppRgb");

            // Same size and format as the source, so the strides match and the source-sized buffer
            // can be copied straight in at the end.
            Bitmap destinationImage = new Bitmap(image.Width, image.Height, image.PixelFormat);

            BitmapData sourceData = image.LockBits(new Rectangle(0, 0, image.Width, image.Height),
                               ImageLockMode.ReadOnly, image.PixelFormat);

            byte[] sourcePixelData = new byte[Math.Abs(sourceData.Stride) * image.Height];

            Marshal.Copy(sourceData.Scan0, sourcePixelData, 0, sourcePixelData.Length);

            // New arrays are zero-filled, so any pixel not marked by the two passes below ends up
            // with all three bytes zero.
            byte[] destPixelData = new byte[sourcePixelData.Length];

            image.UnlockBits(sourceData);

            int width = image.Width;
            int height = image.Height;
            int yOffset = 0;
            int xOffset = 0;
            int offset = 3;
            int redColorOffset = 2;

            // Go through all the points that horizontal lines hit and determine where the edges are on the y-axis
            for (var i = 0; i < height; i++)
            {
                xOffset = 0;
                // Each row starts as if preceded by a zero pixel, so a shape touching the left
                // border is still marked at column 0.
                byte currentColor = 0;
                for (var j = 0; j < width; j++)
                {
                    var idx = yOffset + xOffset;
                    // B, G, R
                    var pixelColor = sourcePixelData[idx + redColorOffset];
                    // A pixel is marked wherever its red value differs from the previous pixel's,
                    // which is the first pixel of every run. For example, reds 0,0,255,255,0 mark
                    // columns 2 and 4: the first shape pixel and the first background pixel after
                    // it. The last-column test marks shapes that run into the right border.
                    if (currentColor != pixelColor || (j == width - 1 && pixelColor != 0))
                    {
                        // Only the red byte is set; green and blue stay zero.
                        destPixelData[idx + redColorOffset] = 255;
                        currentColor = pixelColor;
                    }

                    xOffset += offset;
                }

                yOffset += sourceData.Stride;
            }

            //Then go through all the vertical lines that hit and determine the edges on the x-axix
            xOffset = 0;
            yOffset = 0;
            for (var j = 0; j < width; j++)
            {
                yOffset = 0;
                // Same rule down each column, adding to the marks already in destPixelData. This
                // catches edges that run along rows, where the horizontal pass marks only the ends
                // of each run.
                byte currentColor = 0;
                for (var i = 0; i < height; i++)
                {
                    var idx = yOffset + xOffset;
                    // B, G, R
                    var pixelColor = sourcePixelData[idx + redColorOffset];
                    if (currentColor != pixelColor || (i == height - 1 && pixelColor != 0))
                    {
                        destPixelData[idx + redColorOffset] = 255;
                        currentColor = pixelColor;
                    }
                    yOffset += sourceData.Stride;
                }
                xOffset += offset;
            }

            // finally create the dest bitmap based on the calculated pixels.
            BitmapData destData = destinationImage.LockBits(new Rectangle(0, 0, destinationImage.Width, destinationImage.Height),
                                       ImageLockMode.WriteOnly, destinationImage.PixelFormat);

            // The whole buffer, padding bytes included, is copied; this relies on source and
            // destination sharing width, height and pixel format.
            Marshal.Copy(destPixelData, 0, destData.Scan0, destPixelData.Length);

            destinationImage.UnlockBits(destData);

            return destinationImage;
        }
    }
}
