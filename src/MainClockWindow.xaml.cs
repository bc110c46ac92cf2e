/*
 * Hosts the clock and weather overlay window and wires WPF events to separate controllers. The
 * constructor stores the settings, may switch the window to an opaque black surface, and builds
 * the placement, mouse, mouse-avoidance and topmost controllers. It then applies visuals and the
 * initial position. ApplyVisualSettings pushes the current settings into the view: topmost state,
 * opacity, outline brush, scaled column widths, font sizes and resource values, shadow,
 * background, and mouse avoidance. It ends with a redraw for layered windows. The native handle
 * reaches the avoidance and topmost controllers only once SourceInitialized fires, and closing
 * disposes those controllers and the mouse controller.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using TvWeatherClock.Controls;
using TvWeatherClock.Models;
using TvWeatherClock.Services;
using TvWeatherClock.ViewModels;
using Color = System.Windows.Media.Color;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using Grid = System.Windows.Controls.Grid;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using ColorConverter = System.Windows.Media.ColorConverter;
using GridLength = System.Windows.GridLength;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using Thickness = System.Windows.Thickness;
using WindowState = System.Windows.WindowState;
using WindowStyle = System.Windows.WindowStyle;

namespace TvWeatherClock;

/// <summary>
/// 時計・天気を表示するメインオーバーレイ。
/// 設定適用、配置、マウス回避の実処理は各Serviceへ委譲し、Window本体にコールバック実装を残さない構成にする。
/// </summary>
public partial class MainClockWindow
{
    /// <summary>
    /// Zero inset used when the background is off, so the content sits flush with the window edge.
    /// </summary>
    private static readonly Thickness NoBackgroundPadding = new(0);

    private readonly AppSettings _settings;
    private readonly MainClockWindowPlacementController _placementController;
    private readonly MainClockWindowMouseController _mouseController;
    private readonly MouseAvoidanceController _mouseAvoidanceController;
    private readonly TopMostWindowController _topMostController;
    /// <summary>
    /// Optional overrides for the ticker; when null, ApplyDisplaySize falls back to 60 frames per
    /// second, a 300 ms startup delay and bitmap caching on.
    /// </summary>
    private readonly int? _performanceTickerFrameRate;
    private readonly int? _performanceTickerStartupDelayMilliseconds;
    private readonly bool? _performanceTickerBitmapCacheEnabled;

    /// <summary>
    /// Raised through the callback handed to the mouse controller, with this window as sender and
    /// EventArgs.Empty.
    /// </summary>
    public event EventHandler? ContextMenuRequested;

    /// <summary>
    /// View、設定、配置サービスを受け取り、マウスコントローラへ実処理を委譲する。
    /// Window本体はWPFイベントの入口と各コントローラの結線だけを担当する。
    /// </summary>
    public MainClockWindow(
        MainClockViewModel viewModel,
        AppSettings settings,
        SettingsService settingsService,
        WindowPlacementService placementService,
        bool useOpaquePerformanceWindow = false,
        int? performanceTickerFrameRate = null,
        int? performanceTickerStartupDelayMilliseconds = null,
        bool? performanceTickerBitmapCacheEnabled = null)
    {
        // InitializeComponent must run first because named elements such as RootBorder and
        // LayeredWindowClearSurface are used next. _settings must also be set before
        // ApplyDebugOpaquePerformanceWindow, which reads _settings.Clock.UseOpaqueWindow.
        // AllowsTransparency can only be changed before the window is shown, so this has to happen
        // in the constructor.
        InitializeComponent();
        _settings = settings;
        ApplyDebugOpaquePerformanceWindow(useOpaquePerformanceWindow);
        DataContext = viewModel;
        _performanceTickerFrameRate = performanceTickerFrameRate;
        _performanceTickerStartupDelayMilliseconds = performanceTickerStartupDelayMilliseconds;
        _performanceTickerBitmapCacheEnabled = performanceTickerBitmapCacheEnabled;

        _placementController = new MainClockWindowPlacementController(this, settings, settingsService, placementService);
        // The lambdas read _settings and the event at call time, so later edits to the same
        // settings object, such as MoveLocked, take effect without rebuilding the controller.
        _mouseController = new MainClockWindowMouseController(
            this,
            () => _settings.Window.MoveLocked,
            _placementController.SavePlacement,
            () => ContextMenuRequested?.Invoke(this, EventArgs.Empty));
        // Opacity and scale are passed as lambdas and evaluated on each use, so the avoidance
        // controller always sees the current Clock settings.
        _mouseAvoidanceController = new MouseAvoidanceController(
            this,
            settings.Window,
            CanStartMouseAvoid,
            () => _settings.Clock.Opacity,
            () => DisplaySizeService.GetScale(_settings.Clock.DisplaySizeLevel));
        _topMostController = new TopMostWindowController(this, settings.Window);

        // Must come after every controller exists, because ApplyVisualSettings calls the topmost
        // and avoidance controllers.
        ApplyVisualSettings();
        _placementController.ApplyInitialPlacement();

        Loaded += OnLoaded;
        SourceInitialized += OnSourceInitialized;
        Deactivated += OnDeactivated;
        Closed += (_, _) =>
        {
            _mouseController.Dispose();
            _mouseAvoidanceController.Dispose();
            _topMostController.Dispose();
        };
    }

    /// <summary>
    /// 設定画面から変更したOpacity/Topmost/背景情報をViewへ反映する。
    /// </summary>
    public void ApplyVisualSettings()
    {
        _topMostController.Apply();
        // While the avoidance controller has the window hidden, the configured opacity is not
        // written back, so a settings change does not make the window reappear under the cursor.
        if (!_mouseAvoidanceController.IsHidden)
        {
            Opacity = _settings.Clock.Opacity;
        }
        ApplyOutlineColor();
        ApplyClockWeatherLayout();
        ApplyShadowEffect();

        if (!_settings.Clock.BackgroundEnabled)
        {
            RootBorder.Background = Brushes.Transparent;
            RootBorder.Padding = NoBackgroundPadding;
        }
        else
        {
            try
            {
                // Any parse failure, including a null or malformed string, is swallowed by the
                // catch below and replaced with the fallback brush.
                RootBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(_settings.Clock.BackgroundColor));
            }
            catch
            {
                // Fallback is black with alpha 102, which is 40% opacity (102/255 = 0.4).
                RootBorder.Background = new SolidColorBrush(Color.FromArgb(102, 0, 0, 0));
            }

            // Padding is recomputed from the display scale on every call, so a size-level change
            // also resizes the background inset.
            RootBorder.Padding = CalculateBackgroundPadding();
        }

        ApplyMouseAvoidSetting();
        // Runs last, after every visual property has changed, so the repaint reflects the final
        // state.
        ForceLayeredWindowRedraw();
    }

    /// <summary>
    /// 背景と影がともに有効な場合だけ、RootBorderへDropShadowEffectを適用する。
    /// </summary>
    private void ApplyShadowEffect()
    {
        // The shadow is tied to the background: with no background there is no border surface to
        // cast it, so the effect is cleared.
        if (!_settings.Clock.BackgroundEnabled || !_settings.Clock.ShadowEnabled)
        {
            RootBorder.Effect = null;
            return;
        }

        Color color;
        try
        {
            color = (Color)ColorConverter.ConvertFromString(_settings.Clock.ShadowColor);
        }
        catch
        {
            color = Color.FromArgb(170, 0, 0, 0);
        }

        // The shadow opacity comes from the color's alpha channel. For example, the fallback alpha
        // of 170 gives 170/255 ≈ 0.67, and "#80000000" gives 128/255 ≈ 0.50.
        RootBorder.Effect = new DropShadowEffect
        {
            BlurRadius = 8,
            ShadowDepth = 3,
            Opacity = color.A / 255.0,
            Color = color
        };
    }

    private void ApplyOutlineColor()
    {
        Color color;
        try
        {
            color = (Color)ColorConverter.ConvertFromString(_settings.Clock.OutlineColor);
        }
        catch
        {
            color = Color.FromArgb(217, 11, 17, 24);
        }

        // Skips replacing the resource when the color is unchanged, so elements resolving this key
        // keep the same brush instance instead of being re-resolved.
        if (Resources["SharedOutlineStrokeBrush"] is SolidColorBrush currentBrush && currentBrush.Color == color)
        {
            return;
        }

        Resources["SharedOutlineStrokeBrush"] = new SolidColorBrush(color);
    }

    private Thickness CalculateBackgroundPadding()
    {
        double scale = DisplaySizeService.GetScale(_settings.Clock.DisplaySizeLevel);
        // Math.Round uses banker's rounding by default, so a padding of 7.5 becomes 8 but 6.5
        // becomes 6.
        return new Thickness(Math.Round(MainClockLayoutMetrics.Create(scale).BackgroundPadding));
    }

    /// <summary>
    /// 呼び出し元の指定または設定のUseOpaqueWindowが有効な場合だけ、AllowsTransparencyをfalseへ上書きし黒背景にする。
    /// </summary>
    private void ApplyDebugOpaquePerformanceWindow(bool useOpaquePerformanceWindow)
    {
        // Either the caller's flag or the setting is enough to switch to the opaque window.
        if (!useOpaquePerformanceWindow && !_settings.Clock.UseOpaqueWindow)
        {
            return;
        }

        // With transparency off, ForceLayeredWindowRedraw returns early, because the stale-buffer
        // issue applies only to layered windows.
        AllowsTransparency = false;
        Background = Brushes.Black;
        LayeredWindowClearSurface.Background = Brushes.Black;
    }

    private bool CanStartMouseAvoid()
    {
        return _mouseController.CanStartMouseAvoid;
    }

    /// <summary>
    /// 透過ウィンドウでは、背景が全面描画されない期間にDirectXが古いバックバッファを再表示する場合がある。
    /// 全面クリア面と背景を直ちに再描画し、Render優先度でもう一度再描画して残像が残らないようにする。
    /// </summary>
    private void ForceLayeredWindowRedraw()
    {
        if (!AllowsTransparency)
        {
            return;
        }

        LayeredWindowClearSurface.InvalidateVisual();
        RootBorder.InvalidateVisual();
        // The second invalidation is queued at Render priority, so it runs after the current
        // layout pass and repaints once more.
        Dispatcher.BeginInvoke(() =>
        {
            LayeredWindowClearSurface.InvalidateVisual();
            RootBorder.InvalidateVisual();
        }, System.Windows.Threading.DispatcherPriority.Render);
    }

    /// <summary>
    /// マウス回避設定をマウス回避処理へ反映する。
    /// </summary>
    public void ApplyMouseAvoidSetting()
    {
        _mouseAvoidanceController.ApplySetting();
    }

    /// <summary>
    /// カレンダー、テキスト、天気アイコンそれぞれの列幅計算を`ClockWeatherLayoutCalculator`へ移譲し、Viewは列幅とアイコンサイズをXAMLへ反映する。
    /// </summary>
    private void ApplyClockWeatherLayout()
    {
        double scale = DisplaySizeService.GetScale(_settings.Clock.DisplaySizeLevel);
        // Column widths depend on whether seconds are shown and on the scale, so toggling
        // ShowSeconds changes the clock column width.
        ClockWeatherLayout layout = ClockWeatherLayoutCalculator.Calculate(_settings.Clock.ShowSeconds, scale);

        ClockColumn.Width = new GridLength(layout.ClockColumnWidth);
        ClockWeatherGapColumn.Width = new GridLength(layout.ClockWeatherGapWidth);
        // The weather columns are Auto-sized to their content. The text blocks are capped with
        // MaxWidth instead of a fixed column width, so short text does not reserve space.
        WeatherColumn.Width = GridLength.Auto;
        TimeTextBlock.Width = layout.TimeTextWidth;
        // Sets font sizes and strokes before the weather text widths are capped. InvalidateMeasure
        // below then re-measures the window with everything updated.
        ApplyDisplaySize(scale);
        WeatherTextColumn.Width = GridLength.Auto;
        LocationTextBlock.MaxWidth = layout.WeatherTextColumnWidth;
        WeatherTextBlock.MaxWidth = layout.WeatherTextColumnWidth;
        WeatherTextIconGapColumn.Width = new GridLength(layout.WeatherTextIconGapWidth);
        WeatherIconColumn.Width = new GridLength(layout.WeatherIconColumnWidth);
        WeatherIcon.Width = layout.WeatherIconWidth;
        WeatherIcon.Height = layout.WeatherIconHeight;
        InvalidateMeasure();
    }

    private void ApplyDisplaySize(double scale)
    {
        // Stroke thicknesses come from the outline enabled flag, the configured thickness and the
        // scale, giving separate values for time, date, detail, daily and ticker text.
        OutlineThicknessLayout strokes = OutlineThicknessCalculator.Calculate(
            _settings.Clock.OutlineEnabled,
            _settings.Clock.OutlineThickness,
            scale);
        MainClockLayoutMetrics metrics = MainClockLayoutMetrics.Create(scale);

        TimeTextBlock.FontSize = metrics.TimeFontSize;
        TimeTextBlock.MinFontSize = metrics.TimeMinFontSize;
        TimeTextBlock.StrokeThickness = strokes.Time;
        DateTextBlock.Width = metrics.DateWidth;
        DateTextBlock.FontSize = metrics.DateFontSize;
        DateTextBlock.MinFontSize = metrics.DateMinFontSize;
        DateTextBlock.StrokeThickness = strokes.Date;
        LocationTextBlock.FontSize = metrics.WeatherSummaryFontSize;
        LocationTextBlock.MinFontSize = metrics.WeatherSummaryMinFontSize;
        // The location, weather and temperature text reuse the date stroke thickness rather than a
        // value of their own.
        LocationTextBlock.StrokeThickness = strokes.Date;
        WeatherTextBlock.Margin = metrics.WeatherTextMargin;
        WeatherTextBlock.FontSize = metrics.WeatherSummaryFontSize;
        WeatherTextBlock.MinFontSize = metrics.WeatherSummaryMinFontSize;
        WeatherTextBlock.StrokeThickness = strokes.Date;
        TemperatureTextBlock.Width = metrics.TemperatureWidth;
        TemperatureTextBlock.Margin = metrics.TemperatureMargin;
        TemperatureTextBlock.FontSize = metrics.TemperatureFontSize;
        TemperatureTextBlock.MinFontSize = metrics.TemperatureMinFontSize;
        TemperatureTextBlock.StrokeThickness = strokes.Date;

        // These values are stored as window resources under fixed keys, so elements that look them
        // up by key pick up the new size. Resources["DailyDayColumnWidth"] and similar column keys
        // hold GridLength values, not doubles.
        Resources["DetailPanelMargin"] = metrics.DetailPanelMargin;
        Resources["DetailFontSize"] = metrics.DetailFontSize;
        Resources["DetailMinFontSize"] = metrics.DetailMinFontSize;
        Resources["DailyFontSize"] = metrics.DailyFontSize;
        Resources["DailyMinFontSize"] = metrics.DailyMinFontSize;
        Resources["DetailStrokeThickness"] = strokes.Detail;
        Resources["DailyStrokeThickness"] = strokes.Daily;
        Resources["DailyRowsMargin"] = metrics.DailyRowsMargin;
        Resources["DailyRowMargin"] = metrics.DailyRowMargin;
        Resources["DailyDayColumnWidth"] = new GridLength(metrics.DailyDayColumnWidth);
        Resources["DailyWeatherColumnWidth"] = new GridLength(metrics.DailyWeatherColumnWidth);
        Resources["DailyTemperatureColumnWidth"] = new GridLength(metrics.DailyTemperatureColumnWidth);
        Resources["DailyPrecipitationColumnWidth"] = new GridLength(metrics.DailyPrecipitationColumnWidth);
        Resources["DailyWeatherIconTextGap"] = new GridLength(metrics.DailyWeatherIconTextGap);
        Resources["DailyWeatherIconWidth"] = metrics.DailyWeatherIconWidth;
        Resources["DailyWeatherIconHeight"] = metrics.DailyWeatherIconHeight;
        Resources["TickerFontSize"] = metrics.TickerFontSize;
        Resources["TickerPanelHeight"] = metrics.TickerPanelHeight;
        Resources["TickerStrokeThickness"] = strokes.Ticker;
        Resources["TickerSpeed"] = metrics.TickerSpeed;
        // The null-coalescing defaults apply here, on every size change, not once at construction.
        Resources["TickerFrameRate"] = _performanceTickerFrameRate ?? 60;
        Resources["TickerStartupDelayMilliseconds"] = _performanceTickerStartupDelayMilliseconds ?? 300;
        Resources["TickerUseBitmapCache"] = _performanceTickerBitmapCacheEnabled ?? true;
        Resources["WarningFontSize"] = metrics.WarningFontSize;
    }

    private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _mouseController.HandleLeftButtonDown(e);
    }

    private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        _mouseController.HandleLeftButtonUp(e);
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        _mouseController.HandleMouseMove(e);
    }

    private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        _mouseController.HandleRightButtonUp(e);
    }

    private void OnMouseEnter(object sender, MouseEventArgs e)
    {
        _mouseAvoidanceController.HandleMouseEnter();
    }

    private void OnLocationChanged(object? sender, EventArgs e)
    {
        // Passes the drag state so the placement controller can treat moves during a drag
        // differently from other moves.
        _placementController.HandleLocationChanged(_mouseController.IsDragging);
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // After layout, the window is pulled back onto a visible area if needed, and topmost is
        // reapplied now that the window is shown.
        _placementController.EnsureVisibleOnLoaded();
        _topMostController.Apply();
    }

    private void OnSourceInitialized(object? sender, EventArgs e)
    {
        // The native handle exists only from SourceInitialized onward. Earlier calls to
        // ApplyMouseAvoidSetting and to Apply from the constructor ran without it, so both are
        // repeated here.
        IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
        _mouseAvoidanceController.SetWindowHandle(handle);
        _topMostController.SetWindowHandle(handle);
        ApplyMouseAvoidSetting();
        _topMostController.Apply();
    }

    private void OnDeactivated(object? sender, EventArgs e)
    {
        // Topmost is reapplied whenever the window loses activation, as well as on load, on handle
        // creation and on each ApplyVisualSettings.
        _topMostController.Apply();
    }

    /// <summary>
    /// Public entry point so outside callers can persist the current position through the placement
    /// controller.
    /// </summary>
    public void SavePlacement()
    {
        _placementController.SavePlacement();
    }
}
