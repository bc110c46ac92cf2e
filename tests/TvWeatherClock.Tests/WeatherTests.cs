/*
 * Tests the weather chain over a FakeHttpHandler: OpenMeteoWeatherProvider parses the forecast and
 * builds its query, FallbackWeatherProvider turns a failed fetch into a warning-only forecast but
 * lets cancellation through, and WeatherService refuses an immediate second manual refresh. The
 * handler records each request, so tests can count HTTP calls. The constructor clears the cache so
 * that no earlier test's forecast is served as a fallback.
 */
using System.Net;
using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class WeatherTests
{
    /// <summary>
    /// Three days of data, with a null precipitation probability on the second day to check that a
    /// missing value stays null.
    /// </summary>
    private const string ForecastJson = """
        {"latitude":35.7,"longitude":139.69,"timezone":"Asia/Tokyo",
         "current":{"time":"2025-01-01T12:00","temperature_2m":12.5,"relative_humidity_2m":60,"weather_code":3,"wind_speed_10m":4.2,"precipitation":0.0},
         "daily":{"time":["2025-01-01","2025-01-02","2025-01-03"],"weather_code":[3,61,0],
                  "temperature_2m_max":[14.1,10.0,15.2],"temperature_2m_min":[5.0,6.1,4.3],"precipitation_probability_max":[10,null,0]}}
        """;

    private static readonly WeatherLocation Tokyo = new() { DisplayName = "Tokyo", Latitude = 35.6895, Longitude = 139.6917 };
    private readonly LogService _log = new();
    private readonly WeatherCacheService _cache;
    private readonly FakeHttpHandler _handler = new(ForecastJson);
    private readonly FallbackWeatherProvider _fallback;

    public WeatherTests()
    {
        _cache = new WeatherCacheService(_log);
        _cache.Clear();
        // Each test gets its own handler, so Requests holds only that test's calls; the provider
        // is given a 10-second timeout.
        _fallback = new FallbackWeatherProvider(new OpenMeteoWeatherProvider(new HttpClient(_handler), 10), _cache, _log);
    }

    [Fact]
    public async Task ForecastResponseIsParsedFromTheDocumentedRequest()
    {
        var forecast = await new OpenMeteoWeatherProvider(new HttpClient(_handler), 10).GetForecastAsync(Tokyo, default);

        // The provider returns the same location instance it was given, not a copy.
        Assert.Same(Tokyo, forecast.Location);
        Assert.Equal((3, 12.5, 60d, 4.2), (forecast.Current!.WeatherCode, forecast.Current.Temperature, forecast.Current.Humidity, forecast.Current.WindSpeed));
        Assert.Equal([new DateOnly(2025, 1, 1), new DateOnly(2025, 1, 2), new DateOnly(2025, 1, 3)], forecast.Daily.Select(day => day.Date));
        var second = forecast.Daily[1];
        Assert.Equal((61, 10.0, 6.1, (double?)null), (second.WeatherCode, second.TemperatureMax, second.TemperatureMin, second.PrecipitationProbability));
        // Exactly one request is made; wind_speed_unit=ms asks for metres per second, the unit
        // LocalizationService converts from for display.
        var query = _handler.Requests.Single().Query;
        foreach (var part in new[]
        {
            "latitude=35.6895", "longitude=139.6917",
            "current=temperature_2m,relative_humidity_2m,weather_code,wind_speed_10m,precipitation",
            "daily=weather_code,temperature_2m_max,temperature_2m_min,precipitation_probability_max",
            "timezone=auto", "forecast_days=3", "wind_speed_unit=ms"
        })
        {
            Assert.Contains(part, query);
        }
    }

    [Fact]
    public async Task FailedFetchWithoutCacheGivesOnlyTheWarning()
    {
        // A 503 with an empty cache makes the fallback return a forecast with no current weather,
        // no days and the long warning, instead of throwing.
        _handler.Status = HttpStatusCode.ServiceUnavailable;

        var forecast = await _fallback.GetForecastAsync(Tokyo, useCache: true, default);

        Assert.Null(forecast.Current);
        Assert.Empty(forecast.Daily);
        Assert.Equal(LocalizationService.Get("WeatherFetchFailedLong"), forecast.WarningMessage);
    }

    [Fact]
    public async Task CancellationGoesUp()
    {
        // A token that is already cancelled surfaces as OperationCanceledException or a subclass,
        // not as a warning-only forecast.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(
            () => _fallback.GetForecastAsync(Tokyo, useCache: true, new CancellationToken(canceled: true)));
    }

    [Fact]
    public async Task ASecondManualRefreshWithinAMinuteIsRefusedButATimedOneFetches()
    {
        var settings = new AppSettings();
        settings.Weather.Location = Tokyo;
        // Saving is off, so the test writes no settings file.
        var service = new WeatherService(_fallback, new CurrentLocationService(_log), new SettingsService(_log, saveEnabled: false));

        var first = await service.UpdateAsync(settings, manual: true, default);
        var second = await service.UpdateAsync(settings, manual: true, default);
        var timed = await service.UpdateAsync(settings, manual: false, default);

        Assert.Equal((12.5, (string?)null), (first.Current!.Temperature, first.WarningMessage));
        Assert.Null(second.Current);
        Assert.Equal(LocalizationService.Get("WeatherManualUpdateTooSoon"), second.WarningMessage);
        Assert.NotNull(timed.Current);
        // The second manual call returns only the WeatherManualUpdateTooSoon warning without
        // contacting the server, so only the first call and the timed call reach the handler,
        // which makes two requests.
        Assert.Equal(2, _handler.Requests.Count);
    }
}
