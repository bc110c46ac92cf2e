using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Forms = System.Windows.Forms;

namespace TvWeatherClock.Services;

/// <summary>
/// The notification-area icon with a WPF context menu. It only raises events; AppTrayController
/// acts on them and pushes the resulting state back through UpdateState.
/// </summary>
public sealed class TrayIconService : IDisposable
{
    private readonly Forms.NotifyIcon _notifyIcon;
    private readonly ContextMenu _menu = new() { Placement = PlacementMode.MousePoint };
    private readonly MenuItem _toggleVisibilityItem;
    private readonly MenuItem _refreshWeatherItem;
    private readonly MenuItem _moveLockedItem;
    private readonly MenuItem _avoidMouseCursorItem;
    private readonly MenuItem _settingsItem;
    private readonly MenuItem _openLogsItem;
    private readonly MenuItem _exitItem;
    private string _uiTheme;

    public TrayIconService(string uiTheme)
    {
        _uiTheme = uiTheme;
        _toggleVisibilityItem = AddItem(() => ToggleVisibilityRequested?.Invoke(this, EventArgs.Empty));
        _refreshWeatherItem = AddItem(() => WeatherRefreshRequested?.Invoke(this, EventArgs.Empty));
        _menu.Items.Add(new Separator());
        _moveLockedItem = AddItem(() => ToggleMoveLockRequested?.Invoke(this, EventArgs.Empty));
        _avoidMouseCursorItem = AddItem(() => ToggleAvoidMouseCursorRequested?.Invoke(this, EventArgs.Empty));
        _menu.Items.Add(new Separator());
        _settingsItem = AddItem(() => SettingsRequested?.Invoke(this, EventArgs.Empty));
        _openLogsItem = AddItem(() => OpenLogsRequested?.Invoke(this, EventArgs.Empty));
        _menu.Items.Add(new Separator());
        _exitItem = AddItem(() => ExitRequested?.Invoke(this, EventArgs.Empty));
        _menu.Opened += OnMenuOpened;

        _notifyIcon = new Forms.NotifyIcon
        {
            // No icon file ships with the app, so the exe's own icon is used.
            Icon = (Environment.ProcessPath is { } path ? System.Drawing.Icon.ExtractAssociatedIcon(path) : null)
                ?? System.Drawing.SystemIcons.Application,
            Text = LocalizationService.Get("AppName"),
            Visible = true,
        };
        _notifyIcon.MouseClick += OnNotifyIconMouseClick;
    }

    public event EventHandler? ToggleVisibilityRequested;
    public event EventHandler? WeatherRefreshRequested;
    public event EventHandler? ToggleMoveLockRequested;
    public event EventHandler? ToggleAvoidMouseCursorRequested;
    public event EventHandler? SettingsRequested;
    public event EventHandler? OpenLogsRequested;
    public event EventHandler? ExitRequested;

    /// <summary>
    /// Re-reads every text, so a language change shows on the next open. The tooltip names the app
    /// and the display mode, with TrayHiddenSuffix while the clock is hidden.
    /// </summary>
    public void UpdateState(bool isVisible, string displayMode, bool moveLocked, bool avoidMouseCursor)
    {
        _toggleVisibilityItem.Header = LocalizationService.Get("TrayToggleVisibility");
        _refreshWeatherItem.Header = LocalizationService.Get("TrayRefreshWeather");
        _moveLockedItem.Header = LocalizationService.Get("TrayMoveLocked");
        _avoidMouseCursorItem.Header = LocalizationService.Get("TrayAvoidMouseCursor");
        _settingsItem.Header = LocalizationService.Get("TraySettings");
        _openLogsItem.Header = LocalizationService.Get("TrayOpenLogs");
        _exitItem.Header = LocalizationService.Get("TrayExit");
        _moveLockedItem.IsChecked = moveLocked;
        _avoidMouseCursorItem.IsChecked = avoidMouseCursor;
        _notifyIcon.Text = LocalizationService.Get("AppName")
            + " - " + DisplayModePresetCatalog.Get(displayMode).DisplayName
            + (isVisible ? string.Empty : LocalizationService.Get("TrayHiddenSuffix"));
    }

    /// <summary>
    /// The theme is applied each time the menu opens, when its items are in the visual tree.
    /// </summary>
    public void ApplyTheme(string theme)
    {
        _uiTheme = theme;
    }

    public void ShowMenuAtCursor()
    {
        _menu.IsOpen = true;
    }

    public void Dispose()
    {
        _menu.IsOpen = false;
        _notifyIcon.Dispose();
    }

    private MenuItem AddItem(Action raise)
    {
        var item = new MenuItem();
        item.Click += (_, _) => raise();
        _menu.Items.Add(item);
        return item;
    }

    private void OnNotifyIconMouseClick(object? sender, Forms.MouseEventArgs e)
    {
        if (e.Button == Forms.MouseButtons.Left)
        {
            ToggleVisibilityRequested?.Invoke(this, EventArgs.Empty);
        }
        else if (e.Button == Forms.MouseButtons.Right)
        {
            ShowMenuAtCursor();
        }
    }

    private void OnMenuOpened(object sender, RoutedEventArgs e)
    {
        // A menu opened from the tray closes on an outside click only if its popup is the
        // foreground window. Opened from the clock, the clock stays active: taking the foreground
        // from it would raise its topmost re-apply above the menu.
        if (!Application.Current.Windows.OfType<Window>().Any(window => window.IsActive)
            && PresentationSource.FromVisual(_menu) is HwndSource source)
        {
            SetForegroundWindow(source.Handle);
        }

        // The items join the visual tree only once the popup is open, so the theme walk reaches
        // them here.
        UiThemeService.ApplyToContextMenu(_menu, _uiTheme);
    }

    [DllImport("user32.dll")]
    private static extern bool SetForegroundWindow(IntPtr hWnd);
}
