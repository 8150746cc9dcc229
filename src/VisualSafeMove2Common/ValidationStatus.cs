/*
 * The two verdicts an IZoneValidator gives for a polygon.
 */
namespace VisualSafeMove2Common
{
    public enum ValidationStatus
    {
        Valid,
        Invalid
    }
}
