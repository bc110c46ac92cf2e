/*
 * Opens the settings window and applies its changes to the running main window, tray, clock and
 * weather display. The settings window receives two callbacks: one applies edited settings and one
 * moves the main window to a screen corner. A snapshot of the last applied language and location
 * lets each apply decide whether the ticker restarts and weather is fetched again. The remaining
 * updates run on every apply.
 */
using System;
using System.Windows.Interop;
using TvWeatherClock.Models;
using TvWeatherClock.ViewModels;

namespace TvWeatherClock.Services
{
    public sealed class AppSettingsWindowController
    {
        private readonly AppSettings _settings;
        private readonly SettingsService _settingsService;
        private readonly WeatherCacheService _cacheService;
        private readonly OpenMeteoGeocodingService _geocodingService;
        private readonly ClockService _clockService;
        private readonly WindowPlacementService _placementService;
        private readonly AppWeatherController _weatherController;
        private readonly MainClockWindow _mainWindow;
        private readonly MainClockViewModel _mainViewModel;
        /// <summary>
        /// Resolved at each use because the tray controller may be null, and a null result skips
        /// the tray steps.
        /// </summary>
        private readonly Func<AppTrayController?> _getTrayController;

        private string _lastAppliedLanguage;
        private WeatherLocation? _lastAppliedLocation;

        public AppSettingsWindowController(
            AppSettings settings,
            SettingsService settingsService,
            WeatherCacheService cacheService,
            OpenMeteoGeocodingService geocodingService,
            ClockService clockService,
            WindowPlacementService placementService,
            AppWeatherController weatherController,
            MainClockWindow mainWindow,
            MainClockViewModel mainViewModel,
            Func<AppTrayController?> getTrayController)
        {
            _settings = settings;
            _settingsService = settingsService;
            _cacheService = cacheService;
            _geocodingService = geocodingService;
            _clockService = clockService;
            _placementService = placementService;
            _weatherController = weatherController;
            _mainWindow = mainWindow;
            _mainViewModel = mainViewModel;
            _getTrayController = getTrayController;

            // Baseline for later comparisons: the language active when the controller is built.
            _lastAppliedLanguage = LocalizationService.CurrentLanguage;
            // Copied field by field instead of keeping a reference, so in-place edits to
            // settings.Weather.Location cannot also change this snapshot and hide a location
            // change.
            _lastAppliedLocation = new WeatherLocation
            {
                DisplayName = settings.Weather.Location.DisplayName,
                Latitude = settings.Weather.Location.Latitude,
                Longitude = settings.Weather.Location.Longitude,
                IsCurrentLocation = settings.Weather.Location.IsCurrentLocation
            };
        }

        /// <summary>
        /// Each call creates and shows a new non-modal settings window owned by the main window.
        /// </summary>
        public void OpenWindow()
        {
            // A window that has never been shown has no handle, and WPF refuses it as an owner.
            new WindowInteropHelper(_mainWindow).EnsureHandle();
            var settingsWindow = new SettingsWindow(
                _settings,
                _settingsService,
                _cacheService,
                _geocodingService,
                ApplySettingsToWindow,
                MoveMainWindowToCorner)
            {
                Owner = _mainWindow
            };

            settingsWindow.Show();
            settingsWindow.Activate();
        }

        /// <summary>
        /// Settings-window callback. The languageChanged flag it receives is combined with a
        /// comparison against the stored language.
        /// </summary>
        private void ApplySettingsToWindow(bool languageChanged)
        {
            var currentLocation = _settings.Weather.Location;
            var locationChanged = _lastAppliedLocation is null
                || _lastAppliedLocation.Latitude != currentLocation.Latitude
                || _lastAppliedLocation.Longitude != currentLocation.Longitude
                || _lastAppliedLocation.IsCurrentLocation != currentLocation.IsCurrentLocation
                || _lastAppliedLocation.DisplayName != currentLocation.DisplayName;
            // Either signal counts. For example, a flag of false while the current language moved
            // from en to de still yields true.
            var actualLanguageChanged = languageChanged || !string.Equals(
                _lastAppliedLanguage,
                LocalizationService.CurrentLanguage,
                StringComparison.Ordinal);

            // Baselines are updated before the refresh, so the next apply compares against the
            // values applied now.
            _lastAppliedLanguage = LocalizationService.CurrentLanguage;
            if (locationChanged)
            {
                _lastAppliedLocation = new WeatherLocation
                {
                    DisplayName = _settings.Weather.Location.DisplayName,
                    Latitude = _settings.Weather.Location.Latitude,
                    Longitude = _settings.Weather.Location.Longitude,
                    IsCurrentLocation = _settings.Weather.Location.IsCurrentLocation
                };
            }

            // These steps run on every apply, whatever changed.
            _mainViewModel.SetDisplayMode(_settings.DisplayMode);
            _mainViewModel.RefreshAppearance();
            _mainWindow.ApplyVisualSettings();
            _mainWindow.SavePlacement();
            _getTrayController()?.ApplyTheme();
            _weatherController.RestartTimer();
            _weatherController.RefreshLocalizedTexts();
            _clockService.RefreshNow();
            _getTrayController()?.UpdateState();

            // Only a language or location change resets the ticker and starts a new fetch. The
            // fetch is not awaited, so the callback returns before it completes.
            if (actualLanguageChanged || locationChanged)
            {
                _weatherController.ResetTickerFromBeginning();
                _weatherController.RefreshAsync(manual: false);
            }
        }

        private void MoveMainWindowToCorner(WindowPlacementCorner corner)
        {
            // The whole settings object is saved right after the move, which persists whatever
            // settings.Window holds at that point.
            _placementService.MoveToCorner(_mainWindow, _settings.Window, corner);
            _settingsService.Save(_settings);
        }
    }
}
