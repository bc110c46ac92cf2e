/*
 * Builds the service graph in dependency order. Settings are loaded first, the saved language is
 * applied next, and only then are the services that read settings values built. One HttpClient is
 * shared by geocoding and weather lookup, so its lifetime belongs to the caller.
 */
using System.Net.Http;
using TvWeatherClock.Models;
using TvWeatherClock.ViewModels;

namespace TvWeatherClock.Services
{
    internal static class AppServicesFactory
    {
        public static AppServices Create(HttpClient httpClient, bool disableSettingsSave = false)
        {
            var log = new LogService();
            // Passing true for disableSettingsSave turns saving off, but settings are still
            // loaded.
            var settingsService = new SettingsService(log, saveEnabled: !disableSettingsSave);
            var settings = settingsService.Load();
            LocalizationService.Apply(settings.Language);

            var weatherCache = new WeatherCacheService(log);
            var geocodingService = new OpenMeteoGeocodingService(httpClient);
            var currentLocationService = new CurrentLocationService(log);
            var clockService = new ClockService(settings.Clock);
            var placementService = new WindowPlacementService(log);

            // The Open-Meteo provider is wrapped together with the cache and the log, and
            // WeatherService receives that wrapper rather than the network provider itself.
            var weatherProvider = new FallbackWeatherProvider(
                new OpenMeteoWeatherProvider(httpClient, settings.Weather.TimeoutSeconds),
                weatherCache,
                log);

            var weatherService = new WeatherService(weatherProvider, currentLocationService, settingsService);

            return new AppServices(
                settings,
                log,
                settingsService,
                clockService,
                weatherCache,
                geocodingService,
                weatherService,
                placementService);
        }
    }
}
