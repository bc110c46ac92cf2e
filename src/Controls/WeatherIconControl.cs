using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace TvWeatherClock.Controls;

/// <summary>
/// Draws a weather icon character of WeatherCodeService, outlined, scaled to fit its Width and
/// Height and centred. An empty Icon draws nothing.
/// </summary>
public sealed class WeatherIconControl : FrameworkElement
{
    public static readonly DependencyProperty IconProperty = Register(nameof(Icon), typeof(string), "");
    public static readonly DependencyProperty FillProperty = Register(nameof(Fill), typeof(Brush), Brushes.White);
    public static readonly DependencyProperty StrokeProperty = Register(nameof(Stroke), typeof(Brush), Brushes.Black);
    public static readonly DependencyProperty StrokeThicknessProperty = Register(nameof(StrokeThickness), typeof(double), 0.0);

    /// <summary>
    /// A monochrome symbol font, so the glyphs have outlines to stroke.
    /// </summary>
    private static readonly Typeface IconTypeface = new("Segoe UI Symbol");

    public string Icon
    {
        get => (string)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public Brush Fill
    {
        get => (Brush)GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    public Brush Stroke
    {
        get => (Brush)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public double StrokeThickness
    {
        get => (double)GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        if (string.IsNullOrEmpty(Icon))
        {
            return;
        }

        Geometry geometry = new FormattedText(
            Icon,
            CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            IconTypeface,
            100,
            Brushes.Black,
            VisualTreeHelper.GetDpi(this).PixelsPerDip).BuildGeometry(new Point());
        Rect bounds = geometry.Bounds;
        if (bounds.IsEmpty)
        {
            return;
        }

        // The glyph's ink, not its line box, is fitted into the element less the stroke.
        double scale = Math.Min(
            (RenderSize.Width - StrokeThickness) / bounds.Width,
            (RenderSize.Height - StrokeThickness) / bounds.Height);
        Matrix matrix = Matrix.Identity;
        matrix.Translate(-(bounds.Left + bounds.Width / 2), -(bounds.Top + bounds.Height / 2));
        matrix.Scale(scale, scale);
        matrix.Translate(RenderSize.Width / 2, RenderSize.Height / 2);
        // Transforming the geometry, not the context, keeps the stroke at its own thickness.
        geometry.Transform = new MatrixTransform(matrix);
        OutlinedTextBlock.DrawOutlined(drawingContext, geometry, Fill, Stroke, StrokeThickness);
    }

    private static DependencyProperty Register(string name, Type type, object defaultValue)
    {
        return DependencyProperty.Register(
            name,
            type,
            typeof(WeatherIconControl),
            new FrameworkPropertyMetadata(defaultValue, FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
