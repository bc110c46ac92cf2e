using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace TvWeatherClock.Controls;

internal static class TickerTextLayoutBuilder
{
    /// <summary>
    /// The geometry starts at (0, 0) and is frozen; the width keeps trailing spaces so the loop
    /// distance matches the text as typed.
    /// </summary>
    public static TickerTextLayout Create(
        string text,
        string fontFamily,
        FontWeight fontWeight,
        double fontSize,
        Brush foreground,
        double pixelsPerDip)
    {
        FormattedText formattedText = new(
            text,
            CultureInfo.CurrentUICulture,
            FlowDirection.LeftToRight,
            new Typeface(new FontFamily(fontFamily), FontStyles.Normal, fontWeight, FontStretches.Normal),
            fontSize,
            foreground,
            pixelsPerDip);
        Geometry geometry = formattedText.BuildGeometry(new Point());
        geometry.Freeze();
        return new TickerTextLayout(geometry, formattedText.WidthIncludingTrailingWhitespace, formattedText.Height);
    }
}
