namespace TvWeatherClock.Models;

/// <summary>
/// Tray options, holding one flag that defaults to true.
/// </summary>
public sealed class TraySettings
{
    public bool StartVisible { get; set; } = true;
}
