/*
 * Produces forecasts on request: it limits manual requests to one per minute, resolves the
 * location, and fetches through the fallback provider using the cache setting. Two timestamps
 * carry state between calls: one for the last accepted manual request and one for any accepted
 * request, which ShouldUpdateOnStartup reads.
 */
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class WeatherService
{
    private static readonly TimeSpan CurrentLocationReuseDuration = TimeSpan.FromHours(1);
    private readonly FallbackWeatherProvider _provider;
    private readonly CurrentLocationService _currentLocationService;
    private readonly SettingsService _settingsService;
    private DateTimeOffset _lastManualUpdate = DateTimeOffset.MinValue;
    private DateTimeOffset _lastUpdate = DateTimeOffset.MinValue;

    public WeatherService(
        FallbackWeatherProvider provider,
        CurrentLocationService currentLocationService,
        SettingsService settingsService)
    {
        _provider = provider;
        _currentLocationService = currentLocationService;
        _settingsService = settingsService;
    }

    public async Task<WeatherForecast> UpdateAsync(AppSettings settings, bool manual, CancellationToken cancellationToken)
    {
        var now = DateTimeOffset.Now;
        // A refused request returns a warning-only forecast and leaves the timestamp alone. After
        // a manual update at 10:00:00, one at 10:00:45 is refused and one at 10:01:01 goes ahead.
        // Automatic requests skip this check.
        if (manual && now - _lastManualUpdate < TimeSpan.FromSeconds(60))
        {
            return new WeatherForecast
            {
                Location = settings.Weather.Location,
                FetchedAt = now,
                WarningMessage = LocalizationService.Get("WeatherManualUpdateTooSoon")
            };
        }

        if (manual)
        {
            _lastManualUpdate = now;
        }

        // The stamp is set before the location lookup and fetch, so a failed attempt still counts
        // as recent.
        _lastUpdate = now;
        var location = await ResolveLocationAsync(settings, cancellationToken);
        if (location is null)
        {
            return new WeatherForecast
            {
                Location = settings.Weather.Location,
                FetchedAt = now,
                WarningMessage = LocalizationService.Get("WeatherCurrentLocationFailed")
            };
        }

        return await _provider.GetForecastAsync(location, settings.Weather.UseCache, cancellationToken);
    }

    public bool ShouldUpdateOnStartup()
    {
        // Before any update the timestamp is MinValue, so the first call returns true.
        return DateTimeOffset.Now - _lastUpdate > TimeSpan.FromMinutes(15);
    }

    private async Task<WeatherLocation?> ResolveLocationAsync(AppSettings settings, CancellationToken cancellationToken)
    {
        var location = settings.Weather.Location;
        if (!location.IsCurrentLocation)
        {
            return location;
        }

        if (CanReuseCurrentLocation(location))
        {
            return location;
        }

        var resolved = await _currentLocationService.ResolveAsync(cancellationToken);
        if (resolved is not null)
        {
            // Mutates the caller's settings object and saves it. When resolution fails, the
            // settings stay unchanged and the null makes UpdateAsync return a warning.
            settings.Weather.Location = resolved;
            _settingsService.Save(settings);
        }

        return resolved;
    }

    private static bool CanReuseCurrentLocation(WeatherLocation location)
    {
        // A latitude or longitude of exactly 0 is taken to mean the location was never resolved.
        if (!location.LastResolvedAt.HasValue || location.Latitude == 0 || location.Longitude == 0)
        {
            return false;
        }

        return DateTimeOffset.Now - location.LastResolvedAt.Value < CurrentLocationReuseDuration;
    }
}
