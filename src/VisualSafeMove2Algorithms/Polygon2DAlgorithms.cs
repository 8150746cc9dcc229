/*
 * Simplifies and offsets closed 2D polygons given as vertex lists. Expand pushes each vertex
 * outward or inward along the averaged normals of its two adjoining edges. Three reducers cut
 * vertex counts. A radius filter drops vertices close to the last kept one. A
 * Ramer–Douglas–Peucker pass splits the ring at the vertex farthest from the first and simplifies
 * both halves. A greedy merger keeps edges in a doubly linked ring over a shared point list and
 * repeatedly collapses the cheapest edge, priced by added area weighted by corner shape, while
 * rejecting merges whose new segments cross other edges. The area-bounded overload runs the greedy
 * merger for successively smaller vertex targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VisualSafeMove2Common;
using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
  public static class Polygon2DAlgorithmExtensions
  {
    #region External Functionality
    /// <summary>
    /// Source: https://stackoverflow.com/a/32122281
    /// </summary>
    public static Polygon2D Expand(this Polygon2D polygon, double magnitude)
    {
      // A zero or near-zero magnitude returns the same instance rather than a new polygon.
      if (Math.Abs(magnitude) < double.Epsilon)
        return polygon;

      var sign = Math.Sign(magnitude);

      int num = polygon.Points.Count;
      var newPoints = new LinkedList<Vector2D>();
      // The loop runs point = 1..num, so p2 visits indices 1, 2, ..., num-1 and finally 0 (num %
      // num), with p1 and p3 as its wrap-around neighbours.
      for (int point = 1; point < num + 1; point++)
      {
        Vector2D p1 = polygon.Points[(point - 1) % num];
        Vector2D p3 = polygon.Points[(point + 1) % num];
        Vector2D p2 = polygon.Points[point % num];

        Vector2D vec1 = (p2 - p1);
        Vector2D vec2 = (p3 - p2);

        var p1n = vec1.GetCounterClockwizeNormal();
        var p2n = vec2.GetCounterClockwizeNormal();

        var newPointDir = Vector2D.InBetween(p1n, p2n).Normalized();

        // The vertex moves |magnitude|·√2 along the bisected normal, so a magnitude of 3 gives
        // about 4.24; a negative magnitude flips the direction through sign.
        newPoints.AddLast(p2 + (newPointDir * sign * Math.Sqrt(2 * magnitude * magnitude)));
      }

      // Vertex 0 was produced last, so moving that final node to the front restores the original
      // vertex order.
      var firstNode = newPoints.Last;
      newPoints.RemoveLast();
      newPoints.AddFirst(firstNode);

      return new Polygon2D(newPoints);
    }

    /// <summary>
    /// Keeps a vertex, then skips forward past every following vertex within maxRadius of it; the
    /// first vertex outside that radius is kept next.
    /// </summary>
    public static Polygon2D ReduceVertexCount_Radius(this Polygon2D polygon, double maxRadius)
    {
      // This is the squared radius, so it is compared directly against LengthSqrt; a radius of 2
      // gives 4.
      double maxDistanceSqrt = maxRadius * maxRadius;

      List<Vector2D> reducedPoints = new List<Vector2D>(polygon.Points.Count / 2);

      int head = polygon.Points.Count;
      for (int tail = 0; tail < head;)
      {
        Vector2D pointA = polygon.Points[tail];
        reducedPoints.Add(pointA);

        Vector2D pointB = default(Vector2D);
        // For the first kept vertex only, walk backward from the last vertex while vertices stay
        // within radius of it, then shrink head so those trailing vertices, which would wrap onto
        // vertex 0, are never visited.
        if (tail == 0)
        {
          int sec_tail = head;
          do
          {
            pointB = polygon.Points[--sec_tail % head];
          } while (((pointA - pointB).LengthSqrt < maxDistanceSqrt) && (sec_tail > 0));

          // For example, with 10 points where indices 9 and 8 lie near point 0, the backward walk
          // stops at sec_tail 7, so head becomes 8 and only indices 0..7 stay eligible.
          head = sec_tail + 1;
        }

        do
        {
          // The % head keeps the last increment (tail == head) in range; the loop stops there,
          // which ends the outer loop as well.
          pointB = polygon.Points[++tail % head];
        } while (((pointA - pointB).LengthSqrt < maxDistanceSqrt) && (tail < head));
      }

      return new Polygon2D(reducedPoints);
    }

    /// <summary>
    /// Splits the closed ring at the vertex farthest from the first, so both open halves share that
    /// vertex as an endpoint, then simplifies each half with the recursive overload at the same
    /// epsilon.
    /// </summary>
    public static Polygon2D ReduceVertexcCount_Ramer_Douglas_Peucker(this Polygon2D polygon, double epsilon)
    {
      int splitIndex = FindPolygonVerticesSplitPointForRamerDouglasPeucker(polygon.Points.ToList());

      List<Vector2D> head = polygon.Points.Take(splitIndex + 1).ToList();
      List<Vector2D> tail = polygon.Points.Skip(splitIndex).ToList();

      double nextEpsilonHead;
      double nextEpsilonTail;

      var reducedHead = ReduceVertexcCount_Ramer_Douglas_Peucker(head, epsilon, out nextEpsilonHead);
      tail = ReduceVertexcCount_Ramer_Douglas_Peucker(tail, epsilon, out nextEpsilonTail);

      // Skip(1) drops the split vertex from the tail, because it already ends the head.
      reducedHead.AddRange(tail.Skip(1));
      return new Polygon2D(reducedHead);
    }

    /// <summary>
    /// Returns the index of the vertex with the largest squared distance from points[0], or 0 when
    /// no vertex is farther than that.
    /// </summary>
    private static int FindPolygonVerticesSplitPointForRamerDouglasPeucker(List<Vector2D> points)
    {
      double distmax = 0;
      int idx = 0;

      for (int i = 1; i < points.Count; i++)
      {
        double distance = (points[i] - points[0]).LengthSqrt;
        if (distance > distmax)
        {
          distmax = distance;
          idx = i;
        }
      }

      return idx;
    }

    /// <summary>
    /// Recursive Ramer–Douglas–Peucker on an open polyline: if the interior vertex farthest from
    /// the first–last chord exceeds epsilon, it is kept and both sides recurse; otherwise only the
    /// two endpoints remain.
    /// </summary>
    private static List<Vector2D> ReduceVertexcCount_Ramer_Douglas_Peucker(List<Vector2D> points, double epsilon, out double nextEpsilon)
    {
      // nextEpsilon becomes the smallest split distance kept anywhere in this recursion, or
      // double.MaxValue when no interior vertex was kept.
      nextEpsilon = double.MaxValue;

      double dmax = 0;
      int index = 0;

      Line2D line = new Line2D(points.First(), points.Last());

      // The endpoints are excluded from the scan, so a two-point list leaves dmax at 0 and returns
      // just its endpoints.
      for (int i = 1; i < points.Count - 1; i++)
      {
        double distance = line.PerpendicularDistance(points[i]);

        if (distance > dmax)
        {
          index = i;
          dmax = distance;
        }
      }

      if (dmax > epsilon)
      {
        double nextEpsilonA;
        double nextEpsilonB;
        List<Vector2D> headPoints = ReduceVertexcCount_Ramer_Douglas_Peucker(points.Take(index + 1).ToList(), epsilon, out nextEpsilonA);
        List<Vector2D> tailPoints = ReduceVertexcCount_Ramer_Douglas_Peucker(points.Skip(index).ToList(), epsilon, out nextEpsilonB);

        nextEpsilon = Math.Min(Math.Min(nextEpsilonA, nextEpsilonB), dmax);

        // Both recursive lists contain points[index], and skipping the tail's first point avoids
        // storing it twice.
        headPoints.AddRange(tailPoints.Skip(1));
        return headPoints;
      }
      else
        return new List<Vector2D>() { points.First(), points.Last() };
    }

    /// <summary>
    /// Reduces to maxVertices, then keeps lowering the target by one while the area stays within
    /// maxAreaIncreaseFactor times the area at maxVertices. It returns false only when that first
    /// reduction fails.
    /// </summary>
    public static bool TryReduceVertexCount_MinimalAreaIncrease(this Polygon2D polygon, int maxVertices, double maxAreaIncreaseFactor, out Polygon2D result, IZoneValidator zoneValidator)
    {
      result = null;

      Polygon2D reducedPolygon;

      if (!TryReduceVertexCount_MinimalAreaIncrease(polygon, maxVertices, out reducedPolygon, zoneValidator))
        return false;

      SimplePolygon2D reducedSimplePolygon = new SimplePolygon2D(reducedPolygon);

      // Factors below 1 are read as increments: 0.2 becomes 1.2, which allows 20% more area.
      if (maxAreaIncreaseFactor < 1d)
        maxAreaIncreaseFactor += 1;

      var maxArea = reducedSimplePolygon.Area * maxAreaIncreaseFactor;

      int maxVerticesToReduce = maxVertices;

      Polygon2D resultPolygon = reducedPolygon;

      // Targets go down to 3 at the lowest. Each attempt restarts from reducedPolygon rather than
      // the previous result, and the first one over maxArea ends the search with the last accepted
      // polygon kept.
      while (maxVerticesToReduce >= 4)
      {
        maxVerticesToReduce--;

        Polygon2D polygonToResCompare;
        TryReduceVertexCount_MinimalAreaIncrease(reducedPolygon, maxVerticesToReduce, out polygonToResCompare, zoneValidator);

        SimplePolygon2D testPolygon = new SimplePolygon2D(polygonToResCompare);

        if (testPolygon.Area > maxArea)
          break;

        resultPolygon = polygonToResCompare;
      }

      result = resultPolygon;
      return true;
    }

    /// <summary>
    /// One node in the doubly linked ring of live edges, with indices into the shared, mutable
    /// points list. A null RemovalCost marks an edge that has already been merged away.
    /// </summary>
    private class Edge
    {
      /// <summary>
      /// This is settable because merging the previous edge redirects this edge's start to the
      /// merged vertex slot.
      /// </summary>
      public int StartVertexIndex { get; set; }
      public int EndVertexIndex { get; private set; }
      public EdgeRemovalCost RemovalCost { get; set; }
      public bool WillCauseZoneViolation { get; set; }

      public Edge PrevEdge { get; set; }
      public Edge NextEdge { get; set; }

      public Edge(int startVertexIndex, int endVertexIndex, EdgeRemovalCost removalCost)
      {
        StartVertexIndex = startVertexIndex;
        EndVertexIndex = endVertexIndex;
        RemovalCost = removalCost;
      }
    }

    /// <summary>
    /// Cost includes BaseCost, the accumulated cost of earlier merges next to this edge. BaseCost
    /// is stored separately so that a recomputation can add it back.
    /// </summary>
    private class EdgeRemovalCost
    {
      public double Cost { get; private set; }
      public Vector2D NewVertex { get; private set; }
      public double BaseCost { get; private set; }

      public EdgeRemovalCost(double cost, double baseCost, Vector2D newVertex)
      {
        Cost = cost + baseCost;
        BaseCost = baseCost;
        NewVertex = newVertex;
      }
    }

    /// <summary>
    /// Repeatedly collapses the live edge with the lowest finite removal cost into one vertex,
    /// until the edge count reaches maxVertices and the zone validator accepts the shape. It
    /// returns false with a null result for maxVertices below 3, and returns the input itself when
    /// it is already small enough.
    /// </summary>
    public static bool TryReduceVertexCount_MinimalAreaIncrease(this Polygon2D polygon, int maxVertices, out Polygon2D result, IZoneValidator zoneValidator)
    {
      result = null;

      if (maxVertices < 3)
        return false;

      result = polygon;

      if (polygon.Points.Count <= maxVertices)
        return true;

      List<Vector2D> points = polygon.Points.ToList();
      List<Edge> edges = new List<Edge>();

      int numPoints = points.Count;
      // Edge i joins vertex i to vertex i+1, and the last edge closes back to vertex 0.
      for (int i = 0; i < numPoints; i++)
        edges.Add(new Edge(i, (i + 1) % numPoints, null));

      int numEdges = edges.Count;
      // Starting at 1 and wrapping with % lets index numEdges stand for edge 0, so edge 0 also
      // gets edges[numEdges-1] as its PrevEdge.
      for (int i = 1; i < numEdges + 1; i++)
      {
        Edge edge = edges[i % numEdges];
        edge.PrevEdge = edges[i - 1];
        edge.NextEdge = edges[(i + 1) % numEdges];
      }

      // Costs are computed only after linking, because each cost reads the neighbouring edges.
      for (int i = 1; i < numEdges + 1; i++)
      {
        Edge edge = edges[i % numEdges];
        edge.RemovalCost = CalculateEdgeRemovalCost(points, edge);
      }

      while (numEdges > maxVertices)
      {
        var candidates = edges.Where(e => e.RemovalCost != null).OrderBy(e => e.RemovalCost.Cost).ToList();

        if (candidates.Count <= 0)
          break;

        int minIndex = 0;
        var minEdge = candidates[minIndex];

        // Cached costs can be stale after nearby merges, so candidates are recomputed in ascending
        // order, keeping their BaseCost, until one comes out finite.
        do
        {
          minEdge = candidates[minIndex++];
          minEdge.RemovalCost = CalculateEdgeRemovalCost(points, minEdge, minEdge.RemovalCost.BaseCost);
        } while (double.IsInfinity(minEdge.RemovalCost.Cost) && minIndex < numEdges);

        // The scan reached the candidate count, so merging stops.
        if (minIndex == numEdges)
          break;

        var newStartVertexIndex = minEdge.StartVertexIndex;
        // The merged vertex takes over the edge's start slot, and no live edge refers to the old
        // end slot any longer.
        points[newStartVertexIndex] = minEdge.RemovalCost.NewVertex;

        minEdge.NextEdge.StartVertexIndex = newStartVertexIndex;
        minEdge.NextEdge.PrevEdge = minEdge.PrevEdge;
        minEdge.PrevEdge.NextEdge = minEdge.NextEdge;
        // Both neighbours add this edge's cost to their base cost, so repeated merges in one
        // region grow more expensive.
        minEdge.PrevEdge.RemovalCost = CalculateEdgeRemovalCost(points, minEdge.PrevEdge, minEdge.PrevEdge.RemovalCost.BaseCost + minEdge.RemovalCost.Cost);
        minEdge.NextEdge.RemovalCost = CalculateEdgeRemovalCost(points, minEdge.NextEdge, minEdge.NextEdge.RemovalCost.BaseCost + minEdge.RemovalCost.Cost);
        // A null cost removes the edge from future candidate lists and from the First lookups of
        // live edges.
        minEdge.RemovalCost = null;

        numEdges--;

        // When the target count is reached, an invalid shape lowers the target by one so merging
        // continues; a target below 4 is raised to 4 and ends merging.
        if (numEdges == maxVertices)
        {
          Polygon2D mergedAndReduced = CreatePolygonFromEdges(edges.First(e => e.RemovalCost != null), points);

          string errorDescription;
          if (zoneValidator.Validate(mergedAndReduced, out errorDescription) != ValidationStatus.Valid)
          {
            maxVertices--;
          }

          if (maxVertices < 4)
          {
            maxVertices = 4;
            break;
          }
        }
      }

      Edge startEdge = edges.First(e => e.RemovalCost != null);

      result = CreatePolygonFromEdges(startEdge, points);

      // The comparison uses the possibly adjusted target, so false means merging stopped with too
      // many vertices.
      return result.Points.Count <= maxVertices;
    }

    /// <summary>
    /// Follows NextEdge links once around the ring from startEdge, taking each edge's start vertex.
    /// </summary>
    private static Polygon2D CreatePolygonFromEdges(Edge startEdge, List<Vector2D> points)
    {
      List<Vector2D> newPoints = new List<Vector2D>();

      Edge valid = startEdge;
      do
      {
        newPoints.Add(points[valid.StartVertexIndex]);
        valid = valid.NextEdge;
      } while (valid != startEdge);

      return new Polygon2D(newPoints);
    }

    /// <summary>
    /// Prices collapsing edge p1→p2 using its neighbours p0→p1 and p2→p4. The signs of the
    /// neighbour directions against this edge's counterclockwise normal choose one of four
    /// replacements, and any replacement whose new segments cross another live edge costs infinity.
    /// </summary>
    private static EdgeRemovalCost CalculateEdgeRemovalCost(List<Vector2D> points, Edge edge, double baseCost = 0)
    {
      // extended edge will contain this edge and the previous and next edge
      int prevStartIndex = edge.PrevEdge.StartVertexIndex;
      int startIndex = edge.StartVertexIndex;
      int endIndex = edge.EndVertexIndex;
      int nextEndIndex = edge.NextEdge.EndVertexIndex;

      Vector2D p0 = points[prevStartIndex];
      Vector2D p1 = points[startIndex];
      Vector2D p2 = points[endIndex];
      Vector2D p4 = points[nextEndIndex];

      Line2D l1 = new Line2D(p1, p2);
      Line2D l0 = new Line2D(p0, p1);
      Line2D l2 = new Line2D(p2, p4);

      bool intersectsStart = l1.CounterClockwizeNormal * l0.Direction < 0;
      bool intersectsEnd = l1.CounterClockwizeNormal * l2.Direction > 0;

      double cost = Double.PositiveInfinity;
      double cornerSmoothness = 1;
      Vector2D newVertex = new Vector2D();

      // When both neighbours lean across the edge, it is replaced by its midpoint, at the cost of
      // the two triangles between the old and new outline.
      if (intersectsStart && intersectsEnd)
      {
        Vector2D wp = l1.Start + l1.Direction * (l1.Length / 2);
        double area1 = TriangleArea(p0, p1, wp);
        double area2 = TriangleArea(p2, p4, wp);

        cornerSmoothness = CalculateCornerSmoothness(p0, wp, p4);
        cost = area1 + area2;
        newVertex = wp;

        bool intersects1 = IsLineIntersectingPolygon(points, edge, p0, newVertex, prevStartIndex, startIndex);
        bool intersects2 = IsLineIntersectingPolygon(points, edge, newVertex, p4, nextEndIndex, startIndex);
        if (intersects1 || intersects2)
          cost = Double.PositiveInfinity;
      }
      else if (intersectsEnd)
      {
        // When only the end neighbour leans across, the edge collapses onto p1, so the outline
        // goes p0→p1→p4 and loses triangle p1, p2, p4.
        newVertex = p1;
        cornerSmoothness = CalculateCornerSmoothness(p0, newVertex, p4);
        cost = TriangleArea(p1, p2, p4);

        bool intersects = IsLineIntersectingPolygon(points, edge, newVertex, p4, nextEndIndex, startIndex);
        if (intersects)
          cost = Double.PositiveInfinity;
      }
      else if (intersectsStart)
      {
        // In the mirror case the edge collapses onto p2, and triangle p0, p1, p2 is lost.
        newVertex = p2;
        cornerSmoothness = CalculateCornerSmoothness(p0, newVertex, p4);
        cost = TriangleArea(p0, p1, p2);

        bool intersects = IsLineIntersectingPolygon(points, edge, p0, newVertex, prevStartIndex, endIndex);
        if (intersects)
          cost = Double.PositiveInfinity;
      }
      else
      {
        // When neither neighbour leans across, both are extended to their intersection. That point
        // is accepted only when it lies on the normal side of p1; parallel neighbours or the other
        // side leave the cost infinite.
        Line2D l3 = new Line2D(p0, p1);
        Line2D l4 = new Line2D(p2, p4);

        Vector2D intersection;
        double dist;
        bool parallel;
        l3.Intersects(l4, out intersection, out dist, out parallel);

        if (!parallel && (intersection - p1) * l1.CounterClockwizeNormal > 0)
        {
          newVertex = intersection;
          cornerSmoothness = CalculateCornerSmoothness(p0, newVertex, p4);
          cost = TriangleArea(p1, p2, intersection);

          bool intersects1 = IsLineIntersectingPolygon(points, edge, p1, newVertex, startIndex, startIndex);
          bool intersects2 = IsLineIntersectingPolygon(points, edge, newVertex, p2, endIndex, endIndex);
          if (intersects1 || intersects2)
            cost = Double.PositiveInfinity;
        }
      }

      // The area cost is scaled by corner smoothness, and EdgeRemovalCost then adds BaseCost.
      return new EdgeRemovalCost(cost * cornerSmoothness, baseCost, newVertex);
    }

    /// <summary>
    /// Returns e^(1+cosθ)·|v1|·|v2| for the angle θ at p2. With arms of length 2 and 3, a straight
    /// line (cos −1) gives 6, a right angle about 16.3, and a fold near 0° about 44.3.
    /// </summary>
    public static double CalculateCornerSmoothness(Vector2D p1, Vector2D p2, Vector2D p3)
    {
      Vector2D v1 = p1 - p2;
      Vector2D v2 = p3 - p2;

      double v1l = v1.Length;
      double v2l = v2.Length;

      double cosTheta = v1 * v2 / (v1l * v2l);

      return Math.Pow(Math.E, 1 + cosTheta) * (v1l * v2l);
    }

    /// <summary>
    /// Visits every live edge once, starting after edge and ending with edge itself. It skips any
    /// edge touching either excluded vertex index, because such an edge shares an endpoint with the
    /// tested segment.
    /// </summary>
    private static bool IsLineIntersectingPolygon(List<Vector2D> points, Edge edge, Vector2D p1, Vector2D p2, int excludeIndex1, int excludeIndex2)
    {
      Edge next = edge.NextEdge;

      Edge temp = next;
      while (temp != edge)
      {
        temp = next;
        next = next.NextEdge;

        if (temp.StartVertexIndex == excludeIndex1 || temp.EndVertexIndex == excludeIndex1 || temp.StartVertexIndex == excludeIndex2 || temp.EndVertexIndex == excludeIndex2)
          continue;

        if (Line2D.Intersects(p1, p2, points[temp.StartVertexIndex], points[temp.EndVertexIndex]))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Returns half the absolute 2D cross product; (0,0), (4,0), (0,3) gives 6.
    /// </summary>
    private static double TriangleArea(Vector2D p1, Vector2D p2, Vector2D p3)
    {
      Vector2D l1 = p2 - p1;
      Vector2D l2 = p3 - p1;

      return Math.Abs(((l1.X * l2.Y) - (l2.X * l1.Y))) / 2;
    }

    #endregion
  }
}
