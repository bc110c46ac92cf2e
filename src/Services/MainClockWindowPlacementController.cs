using System.Windows;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class MainClockWindowPlacementController
{
    private readonly Window _window;
    private readonly AppSettings _settings;
    private readonly SettingsService _settingsService;
    private readonly WindowPlacementService _placementService;

    public MainClockWindowPlacementController(
        Window window,
        AppSettings settings,
        SettingsService settingsService,
        WindowPlacementService placementService)
    {
        _window = window;
        _settings = settings;
        _settingsService = settingsService;
        _placementService = placementService;
    }

    public void ApplyInitialPlacement()
    {
        _placementService.Apply(_window, _settings.Window);
    }

    public void EnsureVisibleOnLoaded()
    {
        _placementService.EnsureVisible(_window);
    }

    /// <summary>
    /// A drag is stored and saved once, on release. Other moves (corner buttons, display changes,
    /// moves by the system) are only written into the settings, so the next save stores where the
    /// window really is.
    /// </summary>
    public void HandleLocationChanged(bool isDragging)
    {
        if (isDragging)
        {
            return;
        }

        StorePosition();
    }

    public void SavePlacement()
    {
        StorePosition();
        _settingsService.Save(_settings);
    }

    private void StorePosition()
    {
        _settings.Window.Left = _window.Left;
        _settings.Window.Top = _window.Top;
    }
}
