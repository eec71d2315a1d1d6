/*
 * Enums for form choices: image edit shape, distance modal result and course update response.
 */
namespace ZaldeTra.Forms
{
    public enum EditImageMode
    {
        Landscape,
        Circular
    }
    public enum MeasureDistanceModalPageResult
    {
        Continue,
        MarkDrive,
        Clear
    }
    public enum UpdateCourseDataResponse
    {
        Completed,
        Cancel
    }
}
