namespace TvWeatherClock.Models;

/// <summary>
/// Left and Top stay null until the window has been placed once, so the first start uses the
/// default corner.
/// </summary>
public sealed class WindowSettings
{
    public bool TopMost { get; set; } = true;
    public bool StrongTopMost { get; set; }
    public bool MoveLocked { get; set; }
    public bool AvoidMouseCursor { get; set; }
    public double? Left { get; set; }
    public double? Top { get; set; }
}
