/*
 * Connects the tray icon to the rest of the app. Each tray menu request becomes an action on the
 * main window, on the saved settings, or on a delegate supplied by the startup code. Toggles flip
 * a setting, save the whole settings object and then call UpdateState so the tray reflects the new
 * values. The constructor subscribes to tray, main-window and language events, and Dispose removes
 * those same subscriptions before disposing the icon.
 */
using System.Windows;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class AppTrayController : IDisposable
{
    private readonly AppSettings _settings;
    private readonly SettingsService _settingsService;
    private readonly MainClockWindow _mainWindow;
    private readonly Func<bool, Task> _refreshWeatherAsync;
    private readonly Action _openSettingsWindow;
    private readonly Action _openLogsFolder;
    private readonly Action _shutdown;
    /// <summary>
    /// The tray icon is created here from the current UI theme and disposed in Dispose.
    /// </summary>
    private readonly TrayIconService _trayIcon;

    public AppTrayController(
        AppSettings settings,
        SettingsService settingsService,
        MainClockWindow mainWindow,
        Func<bool, Task> refreshWeatherAsync,
        Action openSettingsWindow,
        Action openLogsFolder,
        Action shutdown)
    {
        _settings = settings;
        _settingsService = settingsService;
        _mainWindow = mainWindow;
        _refreshWeatherAsync = refreshWeatherAsync;
        _openSettingsWindow = openSettingsWindow;
        _openLogsFolder = openLogsFolder;
        _shutdown = shutdown;
        _trayIcon = new TrayIconService(settings.UiTheme);
        WireEvents();
        // Runs once at the end of construction so the tray starts with the current window
        // visibility, display mode and lock flags.
        UpdateState();
    }

    /// <summary>
    /// Pushes current values to the icon. It is re-run after each toggle, on a language change and
    /// before the context menu opens, since the window or settings may have changed elsewhere.
    /// </summary>
    public void UpdateState()
    {
        _trayIcon.UpdateState(
            _mainWindow.IsVisible,
            _settings.DisplayMode,
            _settings.Window.MoveLocked,
            _settings.Window.AvoidMouseCursor);
    }

    public void ApplyTheme()
    {
        _trayIcon.ApplyTheme(_settings.UiTheme);
    }

    public void Dispose()
    {
        // LanguageChanged is a static event, so this removal is what releases this instance from
        // it.
        LocalizationService.LanguageChanged -= OnLanguageChanged;
        _mainWindow.ContextMenuRequested -= OnContextMenuRequested;
        _trayIcon.ToggleVisibilityRequested -= OnToggleVisibilityRequested;
        _trayIcon.WeatherRefreshRequested -= OnWeatherRefreshRequested;
        _trayIcon.ToggleMoveLockRequested -= OnToggleMoveLockRequested;
        _trayIcon.ToggleAvoidMouseCursorRequested -= OnToggleAvoidMouseCursorRequested;
        _trayIcon.SettingsRequested -= OnSettingsRequested;
        _trayIcon.OpenLogsRequested -= OnOpenLogsRequested;
        _trayIcon.ExitRequested -= OnExitRequested;
        _trayIcon.Dispose();
    }

    private void WireEvents()
    {
        LocalizationService.LanguageChanged += OnLanguageChanged;
        _mainWindow.ContextMenuRequested += OnContextMenuRequested;
        _trayIcon.ToggleVisibilityRequested += OnToggleVisibilityRequested;
        _trayIcon.WeatherRefreshRequested += OnWeatherRefreshRequested;
        _trayIcon.ToggleMoveLockRequested += OnToggleMoveLockRequested;
        _trayIcon.ToggleAvoidMouseCursorRequested += OnToggleAvoidMouseCursorRequested;
        _trayIcon.SettingsRequested += OnSettingsRequested;
        _trayIcon.OpenLogsRequested += OnOpenLogsRequested;
        _trayIcon.ExitRequested += OnExitRequested;
    }

    private void OnToggleVisibilityRequested(object? sender, EventArgs e)
    {
        if (_mainWindow.IsVisible)
        {
            _mainWindow.Hide();
        }
        else
        {
            _mainWindow.Show();
        }
        // Runs after the show or hide so the tray's visibility state matches the window.
        UpdateState();
    }

    private void OnWeatherRefreshRequested(object? sender, EventArgs e)
    {
        // True marks the refresh as manual. The task is discarded, so the menu handler returns
        // without waiting for the fetch.
        _ = _refreshWeatherAsync(true);
    }

    private void OnToggleMoveLockRequested(object? sender, EventArgs e)
    {
        _settings.Window.MoveLocked = !_settings.Window.MoveLocked;
        // Saved immediately so the toggle persists across restarts.
        _settingsService.Save(_settings);
        UpdateState();
    }

    private void OnToggleAvoidMouseCursorRequested(object? sender, EventArgs e)
    {
        _settings.Window.AvoidMouseCursor = !_settings.Window.AvoidMouseCursor;
        _settingsService.Save(_settings);
        // Unlike the move-lock toggle, this one also tells the window to apply the changed
        // setting.
        _mainWindow.ApplyMouseAvoidSetting();
        UpdateState();
    }

    private void OnSettingsRequested(object? sender, EventArgs e)
    {
        _openSettingsWindow();
    }

    private void OnOpenLogsRequested(object? sender, EventArgs e)
    {
        _openLogsFolder();
    }

    private void OnExitRequested(object? sender, EventArgs e)
    {
        _shutdown();
    }

    private void OnContextMenuRequested(object? sender, EventArgs e)
    {
        // The request comes from the main window rather than the tray, so state is refreshed
        // before the menu opens.
        UpdateState();
        _trayIcon.ShowMenuAtCursor();
    }

    private void OnLanguageChanged(object? sender, EventArgs e)
    {
        UpdateState();
    }
}
