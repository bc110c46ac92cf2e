using System.Windows;
using System.Windows.Media;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

/// <summary>
/// Places a window on the real screens. Screen working areas come in device pixels and are
/// converted to the window's device-independent units with the window's DPI.
/// </summary>
public sealed class WindowPlacementService
{
    private readonly LogService _log;

    public WindowPlacementService(LogService log)
    {
        _log = log;
    }

    /// <summary>
    /// Restores the saved position, or the primary screen's top-right corner when the window was
    /// never placed, and then keeps it on a screen.
    /// </summary>
    public void Apply(Window window, WindowSettings settings)
    {
        if (settings.Left is double left && settings.Top is double top)
        {
            window.Left = left;
            window.Top = top;
        }
        else
        {
            MoveTo(window, WindowPlacementCalculator.MoveToPrimaryTopRight(GetRect(window), GetScreens(window)));
        }

        EnsureVisible(window);
    }

    /// <summary>
    /// Moves a window that is not wholly inside one working area into the screen it overlaps most.
    /// Before the window has a size it counts as 1x1, so the check is repeated once it is loaded.
    /// </summary>
    public void EnsureVisible(Window window)
    {
        var rect = GetRect(window);
        var screens = GetScreens(window);
        if (WindowPlacementCalculator.IsVisibleOnAnyScreen(rect, screens))
        {
            return;
        }

        var moved = WindowPlacementCalculator.MoveInsideNearestScreen(rect, screens);
        _log.Info($"Window moved inside the nearest screen: ({rect.Left}, {rect.Top}) -> ({moved.Left}, {moved.Top}).");
        MoveTo(window, moved);
    }

    public void MoveToCorner(Window window, WindowSettings settings, WindowPlacementCorner corner)
    {
        MoveTo(window, WindowPlacementCalculator.MoveToPrimaryCorner(GetRect(window), GetScreens(window), corner));
        settings.Left = window.Left;
        settings.Top = window.Top;
    }

    private static void MoveTo(Window window, WindowPlacementRect rect)
    {
        // Only the position is applied: setting Width or Height would switch off SizeToContent.
        window.Left = rect.Left;
        window.Top = rect.Top;
    }

    private static WindowPlacementRect GetRect(Window window)
    {
        return new WindowPlacementRect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
    }

    private static PlacementScreenInfo[] GetScreens(Window window)
    {
        var dpi = VisualTreeHelper.GetDpi(window);
        return System.Windows.Forms.Screen.AllScreens
            .Select(screen => new PlacementScreenInfo(
                new Rect(
                    screen.WorkingArea.Left / dpi.DpiScaleX,
                    screen.WorkingArea.Top / dpi.DpiScaleY,
                    screen.WorkingArea.Width / dpi.DpiScaleX,
                    screen.WorkingArea.Height / dpi.DpiScaleY),
                screen.Primary))
            .ToArray();
    }
}
