namespace TvWeatherClock.Services;

/// <summary>
/// SettingsWindow に渡す共有サービスをまとめます。
/// </summary>
internal sealed record AppServices(
    Models.AppSettings Settings,
    LogService Log,
    SettingsService SettingsService,
    ClockService ClockService,
    WeatherCacheService CacheService,
    OpenMeteoGeocodingService GeocodingService,
    WeatherService WeatherService,
    WindowPlacementService PlacementService);
