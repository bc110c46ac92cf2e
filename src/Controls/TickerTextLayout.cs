using System.Windows.Media;

namespace TvWeatherClock.Controls;

/// <summary>
/// The glyph-outline layout of the currently-displayed ticker line.
/// </summary>
internal sealed record TickerTextLayout(Geometry Geometry, double Width, double Height);
