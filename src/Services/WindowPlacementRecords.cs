/*
 * Immutable value records that hold window bounds and a screen's working area.
 */
using System.Windows;

namespace TvWeatherClock.Services;

/// <summary>
/// Record struct equality compares all four values, so equal bounds count as equal.
/// </summary>
internal readonly record struct WindowPlacementRect(
    double Left,
    double Top,
    double Width,
    double Height);

internal readonly record struct PlacementScreenInfo(
    Rect WorkingArea,
    bool IsPrimary);
