/*
 * Reacts to Windows system notifications. On resume from sleep it refreshes the clock and the
 * weather, on a system time change it refreshes the clock, and on a display configuration change
 * it re-applies the saved window placement to the main window. Subscriptions to the static
 * SystemEvents are made in the constructor and removed in Dispose.
 */
using Microsoft.Win32;
using System.Windows;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class AppSystemEventController : IDisposable
{
    private readonly AppSettings _settings;
    private readonly LogService _log;
    private readonly ClockService _clockService;
    private readonly AppWeatherController _weatherController;
    private readonly Window _mainWindow;
    private readonly WindowPlacementService _placementService;

    public AppSystemEventController(
        AppSettings settings,
        LogService log,
        ClockService clockService,
        AppWeatherController weatherController,
        Window mainWindow,
        WindowPlacementService placementService)
    {
        _settings = settings;
        _log = log;
        _clockService = clockService;
        _weatherController = weatherController;
        _mainWindow = mainWindow;
        _placementService = placementService;
        SystemEvents.PowerModeChanged += OnPowerModeChanged;
        SystemEvents.TimeChanged += OnTimeChanged;
        SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
    }

    /// <summary>
    /// SystemEvents events are static, so without these removals the handlers would keep this
    /// instance and everything it references reachable.
    /// </summary>
    public void Dispose()
    {
        SystemEvents.PowerModeChanged -= OnPowerModeChanged;
        SystemEvents.TimeChanged -= OnTimeChanged;
        SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
    }

    /// <summary>
    /// Only Resume is handled; suspend and other modes return at once. The handler is async void,
    /// so the try/catch logs any exception here instead of letting it leave the handler.
    /// </summary>
    private async void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
        if (e.Mode != PowerModes.Resume)
        {
            return;
        }

        try
        {
            _log.Info("System resume detected.");
            // The clock is refreshed first so the displayed time is corrected at once, without
            // waiting for the weather fetch.
            _clockService.RefreshNow();
            await _weatherController.RefreshAsync(manual: false);
        }
        catch (Exception ex)
        {
            _log.Error("Error during system resume handling.", ex);
        }
    }

    private void OnTimeChanged(object? sender, EventArgs e)
    {
        _log.Info("System time changed.");
        _clockService.RefreshNow();
    }

    private void OnDisplaySettingsChanged(object? sender, EventArgs e)
    {
        _log.Info("Display settings changed.");
        _placementService.Apply(_mainWindow, _settings.Window);
    }
}
