/*
 * Builds a scrolling-ticker plan that moves text from the viewport's right edge until it has fully
 * left on the left, timed at a clamped speed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TvWeatherClock.Controls;

readonly record struct TickerAnimationPlan(double From, double To, double DurationSeconds, double Period)
{
    const double MinimumSpeed = 20;

    public static TickerAnimationPlan? Create(double viewportWidth, double textWidth, double speed)
    {
        // Speeds below 20 are raised to 20. For example, viewport 800, text 400 and speed 100 give
        // distance 1200, a 12-second duration, and a move from 800 to -400.
        var safeSpeed = Math.Max(MinimumSpeed, speed);
        var safeViewportWidth = Math.Max(0, viewportWidth);
        var travelDistance = safeViewportWidth + textWidth;
        var duration = travelDistance / safeSpeed;
        // Yields null when the duration is NaN, infinite or not positive.
        return double.IsFinite(duration) && duration > 0
            ? new(safeViewportWidth, -textWidth, duration, travelDistance)
            : null;
    }
}
