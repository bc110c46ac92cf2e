using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace TvWeatherClock.Controls;

/// <summary>
/// Text drawn as glyph geometry with an outline. Text wider than its room (Width, MaxWidth or the
/// parent's limit) shrinks toward MinFontSize and, still too wide at that size, wraps. The text is
/// centred horizontally in the element.
/// </summary>
public sealed class OutlinedTextBlock : FrameworkElement
{
    public static readonly DependencyProperty TextProperty = Register(nameof(Text), typeof(string), "", true);
    public static readonly DependencyProperty FontSizeProperty = Register(nameof(FontSize), typeof(double), 12.0, true);
    public static readonly DependencyProperty MinFontSizeProperty = Register(nameof(MinFontSize), typeof(double), 1.0, true);
    public static readonly DependencyProperty FontFamilyProperty = Register(nameof(FontFamily), typeof(FontFamily), SystemFonts.MessageFontFamily, true);
    public static readonly DependencyProperty FontWeightProperty = Register(nameof(FontWeight), typeof(FontWeight), FontWeights.Normal, true);
    public static readonly DependencyProperty FillProperty = Register(nameof(Fill), typeof(Brush), Brushes.White, false);
    public static readonly DependencyProperty StrokeProperty = Register(nameof(Stroke), typeof(Brush), Brushes.Black, false);
    public static readonly DependencyProperty StrokeThicknessProperty = Register(nameof(StrokeThickness), typeof(double), 0.0, true);

    private Geometry? _geometry;
    private double _textWidth;

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    public double MinFontSize
    {
        get => (double)GetValue(MinFontSizeProperty);
        set => SetValue(MinFontSizeProperty, value);
    }

    public FontFamily FontFamily
    {
        get => (FontFamily)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }

    public FontWeight FontWeight
    {
        get => (FontWeight)GetValue(FontWeightProperty);
        set => SetValue(FontWeightProperty, value);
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

    /// <summary>
    /// Strokes first and fills over it, so the outline only shows outside the glyphs and thin
    /// strokes of small text are not swallowed. Round joins keep sharp corners from spiking.
    /// </summary>
    internal static void DrawOutlined(DrawingContext context, Geometry geometry, Brush? fill, Brush? stroke, double thickness)
    {
        if (stroke is not null && thickness > 0)
        {
            context.DrawGeometry(null, new Pen(stroke, thickness) { LineJoin = PenLineJoin.Round }, geometry);
        }

        context.DrawGeometry(fill, null, geometry);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        _geometry = null;
        if (string.IsNullOrEmpty(Text))
        {
            return new Size();
        }

        double stroke = StrokeThickness;
        double room = availableSize.Width - stroke;
        FormattedText text = CreateText(FontSize);
        if (text.Width > room)
        {
            // Glyph widths grow in proportion to the size, so one step lands on the fitting size.
            double fittingSize = FontSize * room / text.Width;
            text = CreateText(Math.Max(MinFontSize, Math.Min(FontSize, fittingSize)));
            if (fittingSize < MinFontSize && room > 0)
            {
                text.MaxTextWidth = room;
            }
        }

        _textWidth = text.Width;
        // The stroke reaches half its thickness outside the glyphs, so the text sits that far in.
        _geometry = text.BuildGeometry(new Point(stroke / 2, stroke / 2));
        return new Size(text.Width + stroke, text.Height + stroke);
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        if (_geometry is null)
        {
            return;
        }

        drawingContext.PushTransform(new TranslateTransform(Math.Max(0, (RenderSize.Width - _textWidth - StrokeThickness) / 2), 0));
        DrawOutlined(drawingContext, _geometry, Fill, Stroke, StrokeThickness);
        drawingContext.Pop();
    }

    private FormattedText CreateText(double fontSize)
    {
        return new FormattedText(
            Text,
            CultureInfo.CurrentUICulture,
            FlowDirection.LeftToRight,
            new Typeface(FontFamily, FontStyles.Normal, FontWeight, FontStretches.Normal),
            fontSize,
            Brushes.Black,
            VisualTreeHelper.GetDpi(this).PixelsPerDip);
    }

    private static DependencyProperty Register(string name, Type type, object defaultValue, bool affectsMeasure)
    {
        return DependencyProperty.Register(
            name,
            type,
            typeof(OutlinedTextBlock),
            new FrameworkPropertyMetadata(
                defaultValue,
                affectsMeasure
                    ? FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender
                    : FrameworkPropertyMetadataOptions.AffectsRender));
    }
}
