/*
 * Draws the area that robot geometries sweep between consecutive poses onto a Graphics surface,
 * using one shared instance. RenderPath visits each path, each pose pair and each geometry, and
 * SweepGeometry dispatches on sphere, capsule or lozenge. Each sweep maps points through both pose
 * matrices, keeps only x and y, converts them with the ImageWorldTransform, and draws with a pen
 * as wide as the geometry's diameter plus pathBuffer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using VisualSafeMove2Algorithms;
using VisualSafeMove2Common;
using VisualSafeMove2Common.Geometries;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
  public class SSVRenderer : PathRenderer
  {
    private SSVRenderer() { }
    public static readonly SSVRenderer Instance = new SSVRenderer();

    public override void RenderPath(ImageWorldTransform transform, Graphics graphics, GeometryPathGroup geometryPathGroup, double pathBuffer)
    {
      if (geometryPathGroup == null)
        throw new ArgumentNullException("geometryPathGroup");

      foreach (var geometryPath in geometryPathGroup.GeometryPaths)
      {
        // Pose i is paired with pose i+1, so a path with fewer than two poses draws nothing.
        for (int i = 0; i < geometryPath.Poses.Length - 1; i++)
        {
          var curMatrix = geometryPath.Poses[i];
          var nextMatrix = geometryPath.Poses[i + 1];
          foreach (var geometry in geometryPath.Geometries)
            SweepGeometry(geometry, graphics, curMatrix, nextMatrix, transform, pathBuffer);
        }
      }
    }

    private static void SweepGeometry(IGeometry geometry, Graphics graphics, ABB.Robotics.Math.Matrix4 curMatrix, ABB.Robotics.Math.Matrix4 nextMatrix, ImageWorldTransform transform, double pathBuffer)
    {
      // Any geometry type other than these three throws ArgumentException.
      if (geometry is Sphere)
      {
        SweepSphere((Sphere)geometry, graphics, curMatrix, nextMatrix, transform, pathBuffer);
      }
      else if (geometry is Capsule)
      {
        SweepCapsule((Capsule)geometry, graphics, curMatrix, nextMatrix, transform, pathBuffer);
      }
      else if (geometry is Lozenge)
      {
        SweepLozenge((Lozenge)geometry, graphics, curMatrix, nextMatrix, transform, pathBuffer);
      }
      else
        throw new ArgumentException("Unable to Sweep geomatry of type: " + geometry.GetType().Name + ". There is no implementation");
    }

    private static void SweepLozenge(Lozenge lozenge, Graphics graphics, ABB.Robotics.Math.Matrix4 curMatrix, ABB.Robotics.Math.Matrix4 nextMatrix, ImageWorldTransform transform, double pathBuffer)
    {
      // These are the corner points at both poses, projected to XY; their convex hull covers the
      // straight sweep between the two placements.
      List<Vector2D> points = new List<Vector2D>(lozenge.Points.Count() * 2);
      points.AddRange(lozenge.Points.Select(curMatrix.MultiplyPoint).Select(p => new Vector2D(p.x, p.y)));
      points.AddRange(lozenge.Points.Select(nextMatrix.MultiplyPoint).Select(p => new Vector2D(p.x, p.y)));

      SimplePolygon2D polygon = ConvexHull2D.CalculateConvexHull2D(points);

      var pen = DefaultPen;
      // The stroke is centred on the hull outline, so it extends radius plus half the buffer
      // outside it; the scaled width is truncated to an int with a minimum of 1, so 0.7 pixels
      // becomes 1.
      pen.Width = Math.Max(1, (int)transform.Scale((2 * lozenge.Radius) + pathBuffer));

      var transformedPoints = transform.Transform(polygon.Points);
      graphics.DrawPolygon(pen, transformedPoints);
      // Filling covers the hull interior that the stroke does not reach.
      graphics.FillPolygon(Brushes.Red, transformedPoints);
      pen.Dispose();
    }

    private static void SweepCapsule(Capsule capsule, Graphics graphics, ABB.Robotics.Math.Matrix4 curMatrix, ABB.Robotics.Math.Matrix4 nextMatrix, ImageWorldTransform transform, double pathBuffer)
    {
      var pen = DefaultPen;
      pen.Width = Math.Max(1, (int)transform.Scale((2 * capsule.Radius) + pathBuffer));

      // Rendering a Capsule is nearly impossible,
      // and would take lots of effort for the 1px,
      // So we therefore draw it as a rectangle;
      var p1Cur = curMatrix.MultiplyPoint(capsule.Start);
      var p1Next = nextMatrix.MultiplyPoint(capsule.Start);

      var p2Cur = curMatrix.MultiplyPoint(capsule.End);
      var p2Next = nextMatrix.MultiplyPoint(capsule.End);

      // The corners are ordered end-now, start-now, start-next, end-next so consecutive corners
      // trace the quad's outline rather than its diagonals; the thick outline then stands in for
      // the capsule radius.
      Vector2D[] points = new Vector2D[]
      {
        new Vector2D(p2Cur.x, p2Cur.y),
        new Vector2D(p1Cur.x, p1Cur.y),
        new Vector2D(p1Next.x, p1Next.y),
        new Vector2D(p2Next.x, p2Next.y),
      };

      var transformedPoints = transform.Transform(points);

      graphics.DrawPolygon(pen, transformedPoints);
      graphics.FillPolygon(Brushes.Red, transformedPoints);
      pen.Dispose();
    }

    private static void SweepSphere(Sphere sphere, Graphics graphics, ABB.Robotics.Math.Matrix4 curMatrix, ABB.Robotics.Math.Matrix4 nextMatrix, ImageWorldTransform transform, double pathBuffer)
    {
      var pen = DefaultPen;
      pen.Width = Math.Max(1, (int)transform.Scale((2 * sphere.Radius) + pathBuffer));

      // The centre at both poses becomes one thick line, and the stroke width represents the
      // sphere's diameter plus the buffer.
      var point1 = curMatrix.MultiplyPoint(sphere.Center);
      var point2 = nextMatrix.MultiplyPoint(sphere.Center);

      var points = transform.Transform(new Vector2D[]
      {
        new Vector2D(point1.x, point1.y),
        new Vector2D(point2.x, point2.y),
      });

      graphics.DrawLine(pen, points[0], points[1]);
      pen.Dispose();
    }
  }
}
