/*
 * Groups eighteen WPF brushes into one theme palette, covering the backgrounds, text, borders,
 * hover, pressed, selected and disabled states of windows, inputs, buttons, tabs and links.
 */
using System.Windows.Media;

namespace TvWeatherClock.Services;

/// <summary>
/// As a positional record, every brush must be passed to the constructor and is exposed as an
/// init-only property.
/// </summary>
internal sealed record UiThemePalette(
    Brush WindowBackground,
    Brush ControlBackground,
    Brush InputBackground,
    Brush DisabledInputBackground,
    Brush ButtonBackground,
    Brush ButtonHoverBackground,
    Brush ButtonPressedBackground,
    Brush Text,
    Brush InputText,
    Brush DisabledText,
    Brush ButtonText,
    Brush SelectedTabBackground,
    Brush SelectedTabText,
    Brush TabHoverBackground,
    Brush Border,
    Brush DisabledBorder,
    Brush LinkText,
    Brush LinkHoverText);
