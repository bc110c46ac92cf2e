/*
 * Weather options; the default Location is a new current-location entry, named in the language
 * active when the settings are built.
 */
namespace TvWeatherClock.Models;

public sealed class WeatherSettings
{
    public bool Enabled { get; set; } = true;
    public WeatherLocation Location { get; set; } = DefaultLocations.All[0];
    public int UpdateIntervalMinutes { get; set; } = 30;
    public int TimeoutSeconds { get; set; } = 10;
    public bool UseCache { get; set; } = true;
}
