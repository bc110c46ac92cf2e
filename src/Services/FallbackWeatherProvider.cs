using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

/// <summary>
/// Fetches fresh weather and falls back to the last cached forecast when the fetch fails.
/// </summary>
public sealed class FallbackWeatherProvider
{
    private readonly OpenMeteoWeatherProvider _provider;
    private readonly WeatherCacheService _cache;
    private readonly LogService _log;

    public FallbackWeatherProvider(OpenMeteoWeatherProvider provider, WeatherCacheService cache, LogService log)
    {
        _provider = provider;
        _cache = cache;
        _log = log;
    }

    /// <summary>
    /// With useCache off nothing is saved or served from the cache. A failure (a timeout
    /// included) gives the cached forecast with the WeatherUsingCache warning, else a forecast
    /// with no data and the WeatherFetchFailedLong warning; the caller's cancellation goes up.
    /// </summary>
    public async Task<WeatherForecast> GetForecastAsync(WeatherLocation location, bool useCache, CancellationToken cancellationToken)
    {
        WeatherForecast forecast;
        try
        {
            forecast = await _provider.GetForecastAsync(location, cancellationToken);
        }
        catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
        {
            _log.Warn($"Weather fetch failed. reason={ex.Message}");
            var cached = useCache ? await _cache.LoadLatestForecastAsync(cancellationToken) : null;
            if (cached is not null)
            {
                cached.WarningMessage = LocalizationService.Get("WeatherUsingCache");
                return cached;
            }

            return new WeatherForecast
            {
                Location = location,
                FetchedAt = DateTimeOffset.Now,
                WarningMessage = LocalizationService.Get("WeatherFetchFailedLong")
            };
        }

        if (useCache)
        {
            try
            {
                await _cache.SaveForecastAsync(forecast, cancellationToken);
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
            {
                // The fresh forecast is still shown; only the copy for later failures is lost.
                _log.Warn($"Weather cache could not be saved. reason={ex.Message}");
            }
        }

        return forecast;
    }
}
