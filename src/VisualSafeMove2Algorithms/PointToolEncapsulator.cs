/*
 * Picks numEncapsulationPoints points from a 3D point set by a greedy search around a chain of
 * rotation lines. The first line is the z axis through the origin, and the first pick is the point
 * farthest from it. Each pick then enqueues a new line through the picked point, pointing from
 * that point toward its foot on the current line. In each later round, the vertex picked in the
 * previous round records every point's distance to the current line, and candidates are scored
 * from the distances recorded by all picks. Points already picked are skipped, and the picks are
 * returned in order.
 */
using ABB.Robotics.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VisualSafeMove2Algorithms
{
    public class PointToolEncapsulator
    {
        public static IEnumerable<Vector3> EncapsulateTool(IEnumerable<Vector3> points, int numEncapsulationPoints)
        {
            List<VertexInfo> vertices = new List<VertexInfo>();
            List<VertexInfo> verticesUnused = new List<VertexInfo>();

            int index = 0;
            foreach (Vector3 vertex in points)
                verticesUnused.Add(new VertexInfo(vertex, index++));

            Queue<RotationLine> rotationLines = new Queue<RotationLine>();
            rotationLines.Enqueue(new RotationLine { Direction = new Vector3(0, 0, 1), Start = new Vector3() });
            VertexInfo last = null;
            for (int i = 0; i < numEncapsulationPoints; i++)
            {
                RotationLine rotationLine = rotationLines.Dequeue();
                if(last != null)
                {
                    // The distances of the vertex picked in the previous round are filled during
                    // this round's scan, one entry per point index j.
                    last.Distances = new List<double>(index);
                }

                double maxFitness = double.MinValue;
                int maxFitnessIndex = 0;
                Vector3 rotationLineBest = new Vector3();
                Vector3 vertexBest = new Vector3();
                for (int j = 0; j < index; j++)
                {
                    // vector runs from point j to its perpendicular foot on the line; for the z
                    // axis through the origin and point (3, 4, 7), the foot is (0, 0, 7) and
                    // vector is (-3, -4, 0), with length 5.
                    Vector3 vector = rotationLine.Start + rotationLine.Direction * rotationLine.Direction.Dot(verticesUnused[j].Point - rotationLine.Start) - verticesUnused[j].Point;
                    if (last != null)
                    {
                        // This entry is added before the scoring below reads Distances[j], so by
                        // then every picked vertex already holds index j.
                        last.Distances.Add(vector.Length());
                    }

                    // factor1 is 1 plus the summed pairwise spread of the picks' distances for
                    // point j; distances 2 and 5 give 1 + 3 = 4.
                    double factor1 = 1;
                    for (int x = 0; x < vertices.Count; x++)
                    {
                        for (int xx = x + 1; xx < vertices.Count; xx++)
                        {
                            factor1 += Math.Abs(vertices[x].Distances[j] - vertices[xx].Distances[j]);
                        }
                    }

                    double fitness = 0;
                    if (last != null)
                    {
                        // Later rounds favour points that are far from the origin, have a large
                        // mean recorded distance, and have distances that agree across picks.
                        fitness = verticesUnused[j].Length * ((vertices.Sum(e => e.Distances[j]) / vertices.Count) / factor1);
                    }
                    else
                    {
                        fitness = vector.Length();
                    }

                    if (fitness > maxFitness && !vertices.Contains(verticesUnused[j]))
                    {
                        maxFitness = fitness;
                        maxFitnessIndex = j;
                        rotationLineBest = vector;
                        vertexBest = verticesUnused[j].Point;
                    }
                }

                rotationLineBest.Normalize();
                // The line for the next round passes through the picked point along the normalized
                // direction toward the current line.
                rotationLines.Enqueue(new RotationLine { Direction = rotationLineBest, Start = vertexBest });
                last = verticesUnused[maxFitnessIndex];
                vertices.Add(last);

            }

            return vertices.Select(p => p.Point).ToArray();
        }

        private struct RotationLine
        {
            public Vector3 Direction { get; set; }
            public Vector3 Start { get; set; }
        }

        private class VertexInfo
        {
            public int Index { get; private set; }
            public Vector3 Point { get; private set; }
            public double Length { get; private set; }
            public List<double> Distances { get; set; }

            public VertexInfo(Vector3 point, int index)
            {
                Index = index;
                Point = point;
                Length = point.Length();
            }
        }

        private struct ExtremePointRelation
        {
            public VertexInfo Target { get; set; }
            public double Distance { get; set; }
        }

        private struct ExtremePointDistance
        {
            public int Index { get; set; }
            public double Distance { get; set; }
        }
    }
}
