using ABB.Robotics.Math;

namespace VisualSafeMove2Common.Geometries
{
    /// <summary>
    /// Renderers branch on the concrete type, so implementing this alone does not make a geometry
    /// drawable.
    /// </summary>
    public interface IGeometry
    {
        /// <summary>
        /// The box around the geometry in its own frame.
        /// </summary>
        BoundingBox GetBoundingBox();
    }
}
