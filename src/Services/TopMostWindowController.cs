using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

/// <summary>
/// Keeps the window above others while TopMost is on. StrongTopMost additionally re-applies the
/// topmost position on a timer, for windows that push themselves above it.
/// </summary>
public sealed class TopMostWindowController : IDisposable
{
    private static readonly IntPtr HwndTopMost = new(-1);
    private const uint SwpNoSize = 0x0001;
    private const uint SwpNoMove = 0x0002;
    private const uint SwpNoActivate = 0x0010;

    private readonly Window _window;
    private readonly WindowSettings _settings;
    private readonly DispatcherTimer _strongTimer = new() { Interval = TimeSpan.FromSeconds(1) };
    private IntPtr _handle;

    public TopMostWindowController(Window window, WindowSettings settings)
    {
        _window = window;
        _settings = settings;
        _strongTimer.Tick += OnStrongTimerTick;
    }

    public void SetWindowHandle(IntPtr handle)
    {
        _handle = handle;
    }

    /// <summary>
    /// Also re-raises the window when Topmost is already set, since the callers use it to reassert
    /// the position (on load and on deactivation).
    /// </summary>
    public void Apply()
    {
        _window.Topmost = _settings.TopMost;
        if (!_settings.TopMost)
        {
            _strongTimer.Stop();
            return;
        }

        BringToTop();
        if (_settings.StrongTopMost)
        {
            _strongTimer.Start();
        }
        else
        {
            _strongTimer.Stop();
        }
    }

    public void Dispose()
    {
        _strongTimer.Stop();
        _strongTimer.Tick -= OnStrongTimerTick;
    }

    private void OnStrongTimerTick(object? sender, EventArgs e)
    {
        CheckStrongTopMost();
    }

    private void CheckStrongTopMost()
    {
        // A hidden window (tray toggle) is left alone; it is raised again by the next tick after
        // it is shown.
        if (_settings.TopMost && _settings.StrongTopMost && _window.IsVisible)
        {
            BringToTop();
        }
    }

    private void BringToTop()
    {
        if (_handle != IntPtr.Zero)
        {
            SetWindowPos(_handle, HwndTopMost, 0, 0, 0, 0, SwpNoActivate | SwpNoMove | SwpNoSize);
        }
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
}
