using System.Windows;
using System.Windows.Input;

namespace TvWeatherClock.Services;

/// <summary>
/// Moves the window by dragging with the left button unless the move is locked, and asks for the
/// context menu on a right click. A press only becomes a drag once the cursor passes the system
/// drag distance, so a plain click neither moves nor saves.
/// </summary>
public sealed class MainClockWindowMouseController : IDisposable
{
    private readonly Window _window;
    private readonly Func<bool> _isMoveLocked;
    private readonly Action _savePlacement;
    private readonly Action _requestContextMenu;
    /// <summary>Cursor position inside the window when the left button went down; null when not pressed.</summary>
    private Point? _pressPoint;

    public MainClockWindowMouseController(
        Window window,
        Func<bool> isMoveLocked,
        Action savePlacement,
        Action requestContextMenu)
    {
        _window = window;
        _isMoveLocked = isMoveLocked;
        _savePlacement = savePlacement;
        _requestContextMenu = requestContextMenu;
        // Capture can also be lost without a button release (another window activating), which
        // must end the drag too.
        _window.LostMouseCapture += OnLostMouseCapture;
    }

    public bool IsDragging { get; private set; }

    /// <summary>
    /// The window must not fade out or turn click-through under a held button.
    /// </summary>
    public bool CanStartMouseAvoid => _pressPoint is null;

    public void HandleLeftButtonDown(MouseButtonEventArgs e)
    {
        if (_isMoveLocked())
        {
            return;
        }

        _pressPoint = e.GetPosition(_window);
        _window.CaptureMouse();
        e.Handled = true;
    }

    public void HandleMouseMove(MouseEventArgs e)
    {
        if (_pressPoint is not Point pressPoint || e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        // The window follows the cursor, so the offset from the press point is the step to move.
        var offset = e.GetPosition(_window) - pressPoint;
        if (!IsDragging
            && Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        IsDragging = true;
        _window.Left += offset.X;
        _window.Top += offset.Y;
    }

    public void HandleLeftButtonUp(MouseButtonEventArgs e)
    {
        if (_pressPoint is null)
        {
            return;
        }

        _window.ReleaseMouseCapture();
        EndPress();
        e.Handled = true;
    }

    public void HandleRightButtonUp(MouseButtonEventArgs e)
    {
        _requestContextMenu();
        e.Handled = true;
    }

    public void Dispose()
    {
        _window.LostMouseCapture -= OnLostMouseCapture;
    }

    private void OnLostMouseCapture(object sender, MouseEventArgs e)
    {
        EndPress();
    }

    private void EndPress()
    {
        if (_pressPoint is null)
        {
            return;
        }

        var moved = IsDragging;
        _pressPoint = null;
        IsDragging = false;
        if (moved)
        {
            _savePlacement();
        }
    }
}
