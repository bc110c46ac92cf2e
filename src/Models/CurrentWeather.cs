namespace TvWeatherClock.Models;

/// <summary>
/// Values in the units Open-Meteo is asked for: °C, %, m/s and mm.
/// </summary>
public sealed class CurrentWeather
{
    public int? WeatherCode { get; set; }
    public double? Temperature { get; set; }
    public double? Humidity { get; set; }
    public double? WindSpeed { get; set; }
    public double? Precipitation { get; set; }
    public bool IsCache { get; set; }
}
