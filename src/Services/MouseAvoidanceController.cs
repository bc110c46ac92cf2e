using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

/// <summary>
/// With AvoidMouseCursor on, fades the window out and lets clicks through while the cursor is over
/// it. A click-through window gets no mouse events, so the cursor is polled while hidden and the
/// window returns once the cursor is outside its bounds plus a margin that grows with the display
/// size.
/// </summary>
public sealed class MouseAvoidanceController : IDisposable
{
    /// <summary>
    /// Win32 GWL_EXSTYLE index and WS_EX_TRANSPARENT flag. The flag lets mouse input pass through
    /// the window.
    /// </summary>
    private const int GwlExStyle = -20;
    private const int WsExTransparent = 0x20;
    /// <summary>
    /// Margin in DIPs, multiplied by the display scale. For example, scale 1.5 gives 24 on each
    /// side.
    /// </summary>
    private const double ReturnMargin = 16;
    private static readonly Duration FadeDuration = new(TimeSpan.FromMilliseconds(150));

    private readonly Window _window;
    private readonly WindowSettings _settings;
    private readonly Func<bool> _canStart;
    private readonly Func<double> _getOpacity;
    private readonly Func<double> _getScale;
    /// <summary>
    /// Runs only while hidden, since a click-through window gets no MouseLeave.
    /// </summary>
    private readonly DispatcherTimer _cursorTimer = new() { Interval = TimeSpan.FromMilliseconds(200) };
    /// <summary>
    /// Stays zero until SetWindowHandle is called. Until then a hide only fades the window and
    /// clicks are not passed through.
    /// </summary>
    private IntPtr _handle;

    public MouseAvoidanceController(
        Window window,
        WindowSettings settings,
        Func<bool> canStart,
        Func<double> getOpacity,
        Func<double> getScale)
    {
        _window = window;
        _settings = settings;
        _canStart = canStart;
        _getOpacity = getOpacity;
        _getScale = getScale;
        _cursorTimer.Tick += OnCursorTimerTick;
    }

    public bool IsHidden { get; private set; }

    public void SetWindowHandle(IntPtr handle)
    {
        _handle = handle;
    }

    public void ApplySetting()
    {
        // Turning the setting off while hidden restores the window at once. Turning it on waits
        // for the next mouse enter.
        if (!_settings.AvoidMouseCursor && IsHidden)
        {
            Restore();
        }
    }

    public void HandleMouseEnter()
    {
        // IsHidden guards against a second fade and a second timer start while already hidden.
        if (!_settings.AvoidMouseCursor || IsHidden || !_canStart())
        {
            return;
        }

        IsHidden = true;
        _window.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(0, FadeDuration));
        SetClickThrough(true);
        _cursorTimer.Start();
    }

    public void Dispose()
    {
        // Stops polling only; opacity and the click-through style are left as they are.
        _cursorTimer.Stop();
        _cursorTimer.Tick -= OnCursorTimerTick;
    }

    private void OnCursorTimerTick(object? sender, EventArgs e)
    {
        // Cursor.Position is in screen pixels. PointFromScreen maps it into the window's DIP
        // space, so it can be compared with ActualWidth and ActualHeight.
        var cursor = System.Windows.Forms.Cursor.Position;
        var cursorInWindow = _window.PointFromScreen(new Point(cursor.X, cursor.Y));
        var bounds = new Rect(0, 0, _window.ActualWidth, _window.ActualHeight);
        var margin = ReturnMargin * _getScale();
        // A 300×100 window with margin 16 becomes (-16,-16) to (316,116).
        bounds.Inflate(margin, margin);
        if (!bounds.Contains(cursorInWindow))
        {
            Restore();
        }
    }

    private void Restore()
    {
        _cursorTimer.Stop();
        IsHidden = false;
        SetClickThrough(false);
        // The fade animation holds Opacity at 0 until it is removed.
        _window.BeginAnimation(UIElement.OpacityProperty, null);
        // Sets the configured opacity from the callback, not whatever value was present before the
        // fade.
        _window.Opacity = _getOpacity();
    }

    private void SetClickThrough(bool enabled)
    {
        if (_handle == IntPtr.Zero)
        {
            return;
        }

        // Read-modify-write keeps every other extended style bit.
        var style = GetWindowLong(_handle, GwlExStyle);
        SetWindowLong(_handle, GwlExStyle, enabled ? style | WsExTransparent : style & ~WsExTransparent);
    }

    [DllImport("user32.dll", EntryPoint = "GetWindowLongW")]
    private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll", EntryPoint = "SetWindowLongW")]
    private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
}
