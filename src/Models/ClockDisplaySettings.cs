/*
 * Settings for how the clock text and its window look: which parts show, size, font, colours, and
 * the optional outline, background and shadow.
 */
namespace TvWeatherClock.Models;

/// <summary>
/// Defaults follow the Standard display mode preset.
/// </summary>
public sealed class ClockDisplaySettings
{
    public bool ShowSeconds { get; set; }
    public bool ShowDate { get; set; } = true;
    public bool ShowDayOfWeek { get; set; } = true;
    public bool BlinkColon { get; set; }
    public double Opacity { get; set; } = 1.0;
    /// <summary>
    /// A level that DisplaySizeService clamps to −4…4 and turns into a scale of 1 + level × 0.125,
    /// so 0 gives 1.0 and 2 gives 1.25.
    /// </summary>
    public int DisplaySizeLevel { get; set; }
    public string FontFamily { get; set; } = "System";
    public double FontSize { get; set; } = 48;
    public bool Bold { get; set; } = true;
    /// <summary>
    /// Colours are "#AARRGGBB" text, and the brush converter draws white for text it cannot parse.
    /// </summary>
    public string TextColor { get; set; } = "#FFFFFFFF";
    public string DateTextColor { get; set; } = "#FFFFFFFF";
    public string WeatherTextColor { get; set; } = "#FFFFFFFF";
    public bool OutlineEnabled { get; set; } = true;
    public string OutlineColor { get; set; } = "#FF20252C";
    public double OutlineThickness { get; set; } = 3.0;
    public bool BackgroundEnabled { get; set; }
    public string BackgroundColor { get; set; } = "#66000000";
    public bool ShadowEnabled { get; set; }
    public string ShadowColor { get; set; } = "#AA000000";
    public bool UseOpaqueWindow { get; set; }
}
