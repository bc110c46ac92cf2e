namespace TvWeatherClock.Services;

/// <summary>
/// Members are numbered 0 to 3 in this order, so reordering renumbers them.
/// </summary>
public enum WindowPlacementCorner
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
