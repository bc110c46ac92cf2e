using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

/// <summary>
/// Fetches the current weather and three days from Open-Meteo's forecast API, in °C, %, m/s and
/// mm, with the days in the place's own time zone.
/// </summary>
public sealed class OpenMeteoWeatherProvider
{
    private const string ForecastUrl = "https://api.open-meteo.com/v1/forecast";
    private const string CurrentFields = "temperature_2m,relative_humidity_2m,weather_code,wind_speed_10m,precipitation";
    private const string DailyFields = "weather_code,temperature_2m_max,temperature_2m_min,precipitation_probability_max";
    private readonly HttpClient _httpClient;
    private readonly TimeSpan _timeout;

    public OpenMeteoWeatherProvider(HttpClient httpClient, int timeoutSeconds)
    {
        _httpClient = httpClient;
        // Zero makes every request cancel at once. A negative value makes CancelAfter throw.
        _timeout = TimeSpan.FromSeconds(timeoutSeconds);
    }

    /// <summary>
    /// A request running past the timeout is cancelled; that surfaces as an
    /// OperationCanceledException while the caller's token is still uncancelled.
    /// </summary>
    public async Task<WeatherForecast> GetForecastAsync(WeatherLocation location, CancellationToken cancellationToken)
    {
        // Cancelled by either the caller's token or the timeout. It is disposed when the method
        // returns.
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // The timeout covers sending, reading and parsing together, not only the HTTP call.
        timeout.CancelAfter(_timeout);
        // Invariant culture keeps '.' as the decimal point, so 35.6895 is not written 35,6895
        // under de-DE. Units stay metric; conversion happens elsewhere.
        var url = string.Create(
            CultureInfo.InvariantCulture,
            $"{ForecastUrl}?latitude={location.Latitude}&longitude={location.Longitude}&current={CurrentFields}&daily={DailyFields}&timezone=auto&forecast_days=3&wind_speed_unit=ms&language={LocalizationService.GetOpenMeteoLanguageCode()}");
        using var response = await _httpClient.GetAsync(url, timeout.Token);
        // Any non-success status throws here, before the body is read.
        response.EnsureSuccessStatusCode();
        await using var stream = await response.Content.ReadAsStreamAsync(timeout.Token);
        using var document = await JsonDocument.ParseAsync(stream, cancellationToken: timeout.Token);

        // A missing "current" or "daily" section throws, unlike single fields, which read as null.
        var current = document.RootElement.GetProperty("current");
        var daily = document.RootElement.GetProperty("daily");
        // The day count follows the "time" array. A shorter field array makes the indexer throw.
        var days = daily.GetProperty("time");
        return new WeatherForecast
        {
            Location = location,
            FetchedAt = DateTimeOffset.Now,
            Current = new CurrentWeather
            {
                WeatherCode = (int?)ReadNumber(current, "weather_code"),
                Temperature = ReadNumber(current, "temperature_2m"),
                Humidity = ReadNumber(current, "relative_humidity_2m"),
                WindSpeed = ReadNumber(current, "wind_speed_10m"),
                Precipitation = ReadNumber(current, "precipitation")
            },
            Daily = Enumerable.Range(0, days.GetArrayLength())
                .Select(day => new DailyWeather
                {
                    Date = DateOnly.Parse(days[day].GetString()!, CultureInfo.InvariantCulture),
                    WeatherCode = (int?)ReadNumber(daily, "weather_code", day),
                    TemperatureMax = ReadNumber(daily, "temperature_2m_max", day),
                    TemperatureMin = ReadNumber(daily, "temperature_2m_min", day),
                    PrecipitationProbability = ReadNumber(daily, "precipitation_probability_max", day)
                })
                .ToList()
        };
    }

    /// <summary>
    /// Open-Meteo sends null for a value it lacks; a missing field reads the same way.
    /// </summary>
    private static double? ReadNumber(JsonElement section, string name, int? index = null)
    {
        if (!section.TryGetProperty(name, out var value))
        {
            return null;
        }

        if (index is int i)
        {
            value = value[i];
        }

        // Only JSON numbers count. A quoted "12" reads as null.
        return value.ValueKind == JsonValueKind.Number ? value.GetDouble() : null;
    }
}
