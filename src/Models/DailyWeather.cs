namespace TvWeatherClock.Models;

/// <summary>
/// One forecast day; temperatures in °C, precipitation as the day's highest probability in %.
/// </summary>
public sealed class DailyWeather
{
    public DateOnly Date { get; set; }
    public int? WeatherCode { get; set; }
    public double? TemperatureMax { get; set; }
    public double? TemperatureMin { get; set; }
    public double? PrecipitationProbability { get; set; }
}
