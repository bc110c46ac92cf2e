/*
 * Turns the device position into a WeatherLocation: once location access is granted it reads one
 * position, then fills in names and JMA codes from the nearest known municipality and default
 * location. Denied access, and any failure other than cancellation, ends in a logged warning and a
 * null result.
 */
using TvWeatherClock.Models;
using Windows.Devices.Geolocation;

namespace TvWeatherClock.Services;

public sealed class CurrentLocationService
{
    private readonly LogService _log;

    public CurrentLocationService(LogService log)
    {
        _log = log;
    }

    public async Task<WeatherLocation?> ResolveAsync(CancellationToken cancellationToken)
    {
        try
        {
            var accessStatus = await Geolocator.RequestAccessAsync();
            if (accessStatus != GeolocationAccessStatus.Allowed)
            {
                _log.Warn($"Current location access was not allowed. status={accessStatus}");
                return null;
            }

            var geolocator = new Geolocator
            {
                DesiredAccuracy = PositionAccuracy.Default
            };
            // A fix up to five minutes old may be reused, and the read gives up after ten seconds.
            var geoposition = await geolocator.GetGeopositionAsync(
                maximumAge: TimeSpan.FromMinutes(5),
                timeout: TimeSpan.FromSeconds(10));
            // The token is not passed to the platform calls, so cancellation is only noticed here,
            // after a position has been obtained.
            cancellationToken.ThrowIfCancellationRequested();

            var point = geoposition.Coordinate.Point.Position;
            var latitude = point.Latitude;
            var longitude = point.Longitude;
            var defaultLocation = DefaultLocations.FindNearestDefaultLocation(latitude, longitude);
            var municipality = MunicipalityLocationService.FindNearestMunicipality(latitude, longitude);
            // Lookups that find nothing fall back: the name goes to the localized current-location
            // label, and the prefecture goes to the default location's and then to an empty
            // string, while the JMA codes stay null.
            return new WeatherLocation
            {
                DisplayName = municipality?.DisplayName ?? LocalizationService.Get("CurrentLocation"),
                Prefecture = municipality?.Prefecture ?? defaultLocation?.Prefecture ?? "",
                Latitude = latitude,
                Longitude = longitude,
                JmaOfficeCode = defaultLocation?.JmaOfficeCode,
                JmaAreaCode = defaultLocation?.JmaAreaCode,
                IsCurrentLocation = true,
                LastResolvedAt = DateTimeOffset.Now
            };
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            _log.Warn($"Current location could not be resolved. reason={ex.Message}");
            return null;
        }
    }
}
