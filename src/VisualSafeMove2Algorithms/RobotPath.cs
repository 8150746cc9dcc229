/*
 * Pairs flange and elbow pose sequences, copied into arrays. The constructor throws
 * ArgumentException when their lengths differ, so index i of each array belongs to the same path
 * step.
 */
using System;
using System.Collections.Generic;
using ABB.Robotics.Math;
using System.Linq;

using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Algorithms
{
  public class RobotPath
  {
    public Matrix4[] FlangePath { get; private set; }
    public Matrix4[] ElbowPath { get; private set; }

    public RobotPath(IEnumerable<Matrix4> flangePath, IEnumerable<Matrix4> elbowPath)
    {
      FlangePath = flangePath.ToArray();
      ElbowPath = elbowPath.ToArray();

      if (FlangePath.Length != ElbowPath.Length)
        throw new ArgumentException("FlangePath, ElbowPath and TCPPositions must contain the same number of elements");
    }
  }
}
