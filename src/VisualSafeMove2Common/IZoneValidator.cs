using VisualSafeMove2Common.Math;

namespace VisualSafeMove2Common
{
    /// <summary>
    /// Decides whether a polygon makes a valid safety zone. The caller of the algorithms hands it in.
    /// </summary>
    public interface IZoneValidator
    {
        /// <summary>
        /// Only Valid is accepted by the reduction; its errorDescription is ignored there.
        /// </summary>
        ValidationStatus Validate(Polygon2D polygon, out string errorDescription);
    }
}
