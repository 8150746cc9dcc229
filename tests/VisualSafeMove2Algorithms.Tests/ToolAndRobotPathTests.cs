/*
 * Checks point-picking tool encapsulation and that RobotPath pairs flange and elbow poses.
 */
using System;
using System.Linq;
using ABB.Robotics.Math;
using Xunit;

namespace VisualSafeMove2Algorithms.Tests
{
    public class ToolAndRobotPathTests
    {
        [Fact]
        public void ToolEncapsulationPicksCloudPointsFarthestFromTheZAxisFirst()
        {
            var cloud = new[] { new Vector3(0.1, 0, 0.5), new Vector3(0, 0.3, 0.1), new Vector3(-0.2, 0, 0.2), new Vector3(0, -0.25, 0.3), new Vector3(0, 0, 1) };

            var points = PointToolEncapsulator.EncapsulateTool(cloud, 3).ToArray();

            Assert.Equal(3, points.Length);
            Assert.Equal(3, points.Distinct().Count());
            // (0,0.3,0.1) is 0.3 from the z axis, the farthest, so it comes first; (0,0,1) lies on
            // the axis.
            Assert.Equal(cloud[1], points[0]);
            Assert.All(points, p => Assert.Contains(p, cloud));
        }

        [Fact]
        public void RobotPathNeedsAnElbowPoseForEachFlangePose()
        {
            var poses = new[] { new Matrix4(new Vector3(1, 0, 0)), new Matrix4(new Vector3(2, 0, 0)) };

            // FlangePath must return the first sequence; the second may differ in order.
            Assert.Equal(poses, new RobotPath(poses, poses.Reverse()).FlangePath);
            // One elbow pose for two flange poses must be refused.
            Assert.Throws<ArgumentException>(() => new RobotPath(poses, poses.Take(1)));
        }
    }
}
