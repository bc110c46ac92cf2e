using System.Windows.Media;

namespace TvWeatherClock.Controls;

internal static class TickerTextVisualRenderer
{
    public static void Render(DrawingVisual visual, TickerTextLayout? layout, Brush fill, Brush stroke, double thickness)
    {
        using DrawingContext context = visual.RenderOpen();
        if (layout is not null)
        {
            OutlinedTextBlock.DrawOutlined(context, layout.Geometry, fill, stroke, thickness);
        }
    }

    /// <summary>
    /// Opening and closing a drawing context with nothing drawn empties the visual.
    /// </summary>
    public static void Clear(DrawingVisual visual)
    {
        visual.RenderOpen().Close();
    }
}
