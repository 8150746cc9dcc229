/*
 * Base class for drawing a geometry path group onto a Graphics through an ImageWorldTransform.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace VisualSafeMove2Algorithms
{
    public abstract class PathRenderer
    {
        public static Pen DefaultPen
        {
            get
            {
                // Each access returns a new cloned pen with round joins and caps, which the caller
                // owns and should dispose.
                var pen = Pens.Red.Clone() as Pen;
                pen.LineJoin = LineJoin.Round;
                pen.StartCap = LineCap.Round;
                pen.EndCap = LineCap.Round;
                return pen;
            }
        }
        public abstract void RenderPath(ImageWorldTransform transform, Graphics graphics, GeometryPathGroup geometryPathGroup, double pathBuffer);
    }
}
