/*
 * Plain enums for component choices such as marker display, friend and feed tabs, GPS permission
 * level, hole view and text placement.
 */
namespace ZaldeTra.Components
{
    public enum FeatureShowMarkerEnum
    {
        BOTH_MARKERS,
        FRONT_MARKER,
        BACK_MARKER
    }
    public enum FindFriendsState
    {
        Suggestions,
        Search
    }
    public enum FollowerState
    {
        Followers,
        Following
    }
    public enum GpsStatus
    {
        Disabled,
        WhenInUse,
        Always
    }
    /// <summary>
    /// Members here take implicit values from zero in declaration order, so reordering changes
    /// their numbers.
    /// </summary>
    public enum HoleViewType
    {
        Hole,
        Tee,
        Approach
    }
    public enum NewsFeedState
    {
        Following,
        Personal
    }
    public enum TextPointPosition
    {
        CenterMiddle,
        CenterAbove,
        CenterBelow
    }
}
