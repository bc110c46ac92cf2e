/*
 * Computes window positions against screen working areas without touching real windows. It checks
 * whether a window lies wholly inside some screen, places it in a corner of the primary screen, or
 * pulls it onto the screen it overlaps most. Each result is a copy of the input record, and only
 * MoveInsideNearestScreen changes the size.
 */
using System.Windows;

namespace TvWeatherClock.Services;

internal static class WindowPlacementCalculator
{
    private const double DefaultMargin = 8;

    public static bool IsVisibleOnAnyScreen(
        WindowPlacementRect window,
        IEnumerable<PlacementScreenInfo> screens)
    {
        var windowRect = ToRect(window);
        foreach (var screen in screens)
        {
            // The window must fit fully inside a single working area, so a window straddling two
            // monitors counts as not visible.
            if (screen.WorkingArea.Contains(windowRect))
            {
                return true;
            }
        }

        return false;
    }

    public static WindowPlacementRect MoveToPrimaryTopRight(
        WindowPlacementRect window,
        IEnumerable<PlacementScreenInfo> screens)
    {
        return MoveToPrimaryCorner(window, screens, WindowPlacementCorner.TopRight);
    }

    public static WindowPlacementRect MoveToPrimaryCorner(
        WindowPlacementRect window,
        IEnumerable<PlacementScreenInfo> screens,
        WindowPlacementCorner corner)
    {
        var screenList = screens.ToArray();
        var target = screenList.FirstOrDefault(screen => screen.IsPrimary);
        // When nothing matches, FirstOrDefault gives the default PlacementScreenInfo, whose
        // zero-size working area is not IsEmpty, so it is compared with default as well. With no
        // primary screen, the first screen is used. With no screens at all, a 1280x720 area at the
        // origin is assumed.
        if (target == default || target.WorkingArea.IsEmpty)
        {
            target = screenList.FirstOrDefault();
        }

        var area = target == default || target.WorkingArea.IsEmpty
            ? new Rect(0, 0, 1280, 720)
            : target.WorkingArea;

        // Right and bottom placements keep an 8-unit gap from that edge, and Math.Max stops an
        // oversized window from starting before the near margin. For a 0..1920 area and a 400-wide
        // window, TopRight gives left = max(8, 1512) = 1512 and top = 8.
        var left = corner is WindowPlacementCorner.TopLeft or WindowPlacementCorner.BottomLeft
            ? area.Left + DefaultMargin
            : Math.Max(area.Left + DefaultMargin, area.Right - window.Width - DefaultMargin);
        var top = corner is WindowPlacementCorner.TopLeft or WindowPlacementCorner.TopRight
            ? area.Top + DefaultMargin
            : Math.Max(area.Top + DefaultMargin, area.Bottom - window.Height - DefaultMargin);

        return window with
        {
            Left = left,
            Top = top
        };
    }

    public static WindowPlacementRect MoveInsideNearestScreen(
        WindowPlacementRect window,
        IEnumerable<PlacementScreenInfo> screens)
    {
        var screenList = screens
            .Where(screen => !screen.WorkingArea.IsEmpty)
            .ToArray();
        if (screenList.Length == 0)
        {
            // With no usable area, the corner fallback receives the original sequence and applies
            // its own defaults.
            return MoveToPrimaryTopRight(window, screens);
        }

        var windowRect = ToRect(window);
        // The largest overlap wins. A window entirely off-screen overlaps nothing, so the nearest
        // working-area center decides.
        var target = screenList
            .OrderByDescending(screen => GetIntersectionArea(windowRect, screen.WorkingArea))
            .ThenBy(screen => GetCenterDistanceSquared(windowRect, screen.WorkingArea))
            .First();

        var area = target.WorkingArea;
        // The window shrinks to fit inside the margins: 2000 wide on a 0..1920 area becomes 1904,
        // which puts both minLeft and maxLeft at 8.
        var width = Math.Min(Math.Max(1, window.Width), Math.Max(1, area.Width - DefaultMargin * 2));
        var height = Math.Min(Math.Max(1, window.Height), Math.Max(1, area.Height - DefaultMargin * 2));
        var minLeft = area.Left + DefaultMargin;
        var maxLeft = area.Right - width - DefaultMargin;
        var minTop = area.Top + DefaultMargin;
        var maxTop = area.Bottom - height - DefaultMargin;

        return window with
        {
            Left = Clamp(window.Left, minLeft, Math.Max(minLeft, maxLeft)),
            Top = Clamp(window.Top, minTop, Math.Max(minTop, maxTop)),
            Width = width,
            Height = height
        };
    }

    private static double GetIntersectionArea(Rect first, Rect second)
    {
        // Rect is a struct, so this is a copy and first stays unchanged. With no overlap,
        // Intersect makes it Empty, whose size is not finite, hence the zero.
        var intersection = first;
        intersection.Intersect(second);
        return intersection.IsEmpty ? 0 : intersection.Width * intersection.Height;
    }

    private static double GetCenterDistanceSquared(Rect first, Rect second)
    {
        var firstCenterX = first.Left + first.Width / 2;
        var firstCenterY = first.Top + first.Height / 2;
        var secondCenterX = second.Left + second.Width / 2;
        var secondCenterY = second.Top + second.Height / 2;
        // The squared distance is enough, because it is only used to order screens.
        return Math.Pow(firstCenterX - secondCenterX, 2) + Math.Pow(firstCenterY - secondCenterY, 2);
    }

    private static double Clamp(double value, double min, double max)
    {
        return Math.Min(Math.Max(value, min), max);
    }

    private static Rect ToRect(WindowPlacementRect window)
    {
        // The floor of 1 keeps the Rect constructor from throwing on a negative width or height.
        return new Rect(window.Left, window.Top, Math.Max(1, window.Width), Math.Max(1, window.Height));
    }
}
