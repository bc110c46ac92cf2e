namespace TvWeatherClock.Models;

/// <summary>
/// A forecast with only a warning (a refused refresh, a failed fetch with no cache) has a null
/// Current and no Daily entries.
/// </summary>
public sealed class WeatherForecast
{
    public WeatherLocation Location { get; set; } = new();
    public DateTimeOffset FetchedAt { get; set; }
    public string? WarningMessage { get; set; }
    public bool IsCache { get; set; }
    public CurrentWeather? Current { get; set; }
    public List<DailyWeather> Daily { get; set; } = [];
}
