/*
 * Root of the saved settings: three text choices that default to "Standard" or "System", and one
 * section object per area, each built with its own defaults.
 */
namespace TvWeatherClock.Models;

public sealed class AppSettings
{
    public string DisplayMode { get; set; } = "Standard";
    public string Language { get; set; } = "System";
    public string UiTheme { get; set; } = "System";
    public ClockDisplaySettings Clock { get; set; } = new();
    public WeatherSettings Weather { get; set; } = new();
    public WindowSettings Window { get; set; } = new();
    public TraySettings Tray { get; set; } = new();
}
