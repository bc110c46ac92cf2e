/*
 * Draws one line of outlined text into a DrawingVisual and slides it sideways with a
 * DoubleAnimation on a TranslateTransform, so scrolling never triggers a new layout. Text, font,
 * speed and size changes go through UpdateAnimation. That method rebuilds the text layout only
 * when its key changes, then asks TickerAnimationPlan for the From, To and duration of one pass.
 * Brush and cache changes only redraw the visual through EnsureTextVisualRendered, whose render
 * key skips identical redraws. Scrolling runs only after Loaded, while visible and once the
 * optional startup delay has passed, and an incrementing version counter makes Completed callbacks
 * from stopped or replaced animations do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using MediaRect = System.Windows.Rect;

namespace TvWeatherClock.Controls
{
    /// <summary>
    /// テキストを右から左へ一定速度でスクロールする軽量ティッカー。
    /// XAML のような凝ったアニメーション管理を避け、WPF のコンポジション用
    /// Transform アニメーションだけで動かす。
    /// BitmapCache と ScrollFrameRate で描画負荷を下げる。
    /// </summary>
    public sealed class TickerTextBlock : FrameworkElement
    {
        /// <summary>
        /// Bounds used by GetScrollFrameRate and GetStartupDelayMilliseconds to clamp the bound
        /// values, so a ScrollFrameRate of 0 becomes 1 and a delay of 8000 ms becomes 5000 ms.
        /// </summary>
        private const int DefaultScrollFrameRate = 60;
        private const int MinimumScrollFrameRate = 1;
        private const int MaximumScrollFrameRate = 120;
        private const int MinimumStartupDelayMilliseconds = 0;
        private const int MaximumStartupDelayMilliseconds = 5000;
        /// <summary>
        /// Text and the font, stroke-thickness, speed and frame-rate properties share
        /// OnTickerPropertyChanged, which reruns UpdateAnimation without a restart, so a running
        /// ticker keeps its position when it can.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(TickerTextBlock),
                new PropertyMetadata(string.Empty, OnTickerPropertyChanged));

        public static readonly DependencyProperty TickerFontSizeProperty =
            DependencyProperty.Register(
                nameof(TickerFontSize),
                typeof(double),
                typeof(TickerTextBlock),
                new PropertyMetadata(18.0, OnTickerPropertyChanged));

        public static readonly DependencyProperty TickerFontFamilyProperty =
            DependencyProperty.Register(
                nameof(TickerFontFamily),
                typeof(string),
                typeof(TickerTextBlock),
                new PropertyMetadata("Segoe UI", OnTickerPropertyChanged));

        public static readonly DependencyProperty TickerFontWeightProperty =
            DependencyProperty.Register(
                nameof(TickerFontWeight),
                typeof(FontWeight),
                typeof(TickerTextBlock),
                new PropertyMetadata(FontWeights.SemiBold, OnTickerPropertyChanged));

        /// <summary>
        /// Foreground and Stroke changes only redraw the existing visual; they never rebuild the
        /// layout or touch the scroll offset.
        /// </summary>
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register(
                nameof(Foreground),
                typeof(Brush),
                typeof(TickerTextBlock),
                new PropertyMetadata(Brushes.White, OnTickerBrushPropertyChanged));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register(
                nameof(Stroke),
                typeof(Brush),
                typeof(TickerTextBlock),
                new PropertyMetadata(Brushes.Black, OnTickerBrushPropertyChanged));

        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register(
                nameof(StrokeThickness),
                typeof(double),
                typeof(TickerTextBlock),
                new PropertyMetadata(2.0, OnTickerPropertyChanged));

        public static readonly DependencyProperty SpeedProperty =
            DependencyProperty.Register(
                nameof(Speed),
                typeof(double),
                typeof(TickerTextBlock),
                new PropertyMetadata(56.0, OnTickerPropertyChanged));

        /// <summary>
        /// Clamped to 1–120 only when an animation is started, where it becomes that animation's
        /// desired frame rate.
        /// </summary>
        public static readonly DependencyProperty ScrollFrameRateProperty =
            DependencyProperty.Register(
                nameof(ScrollFrameRate),
                typeof(int),
                typeof(TickerTextBlock),
                new PropertyMetadata(DefaultScrollFrameRate, OnTickerPropertyChanged));

        /// <summary>
        /// The value itself is never read; changing it, for example by incrementing it, restarts
        /// the scroll from the plan's start offset.
        /// </summary>
        public static readonly DependencyProperty ResetKeyProperty =
            DependencyProperty.Register(
                nameof(ResetKey),
                typeof(int),
                typeof(TickerTextBlock),
                new PropertyMetadata(0, OnTickerResetKeyChanged));

        /// <summary>
        /// The raw value may be out of range; GetStartupDelayMilliseconds clamps it to 0–5000 ms
        /// before use.
        /// </summary>
        public static readonly DependencyProperty StartupDelayMillisecondsProperty =
            DependencyProperty.Register(
                nameof(StartupDelayMilliseconds),
                typeof(int),
                typeof(TickerTextBlock),
                new PropertyMetadata(0, OnStartupDelayChanged));

        public static readonly DependencyProperty UseBitmapCacheProperty =
            DependencyProperty.Register(
                nameof(UseBitmapCache),
                typeof(bool),
                typeof(TickerTextBlock),
                new PropertyMetadata(true, OnBitmapCacheSettingChanged));

        /// <summary>
        /// Holds the single child _tickerVisual; VisualChildrenCount and GetVisualChild expose it
        /// so WPF renders it as this element's child.
        /// </summary>
        private readonly VisualCollection _visuals;
        /// <summary>
        /// The tree is this element, then _tickerVisual carrying the transform group, then
        /// _textVisual carrying the drawing and optional BitmapCache, so the scroll moves the
        /// parent while the drawing and its cache stay on the child.
        /// </summary>
        private readonly ContainerVisual _tickerVisual = new();
        private readonly DrawingVisual _textVisual = new();
        /// <summary>
        /// _scrollTransform holds the animated X offset and _verticalTransform the centring Y
        /// offset; keeping them apart lets UpdateVisualY change Y without touching the running X
        /// animation.
        /// </summary>
        private readonly TransformGroup _tickerTransform = new();
        private readonly TranslateTransform _scrollTransform = new();
        private readonly TranslateTransform _verticalTransform = new();

        /// <summary>
        /// Layout, layout key and render key act as caches; a null _renderKey forces the next
        /// EnsureTextVisualRendered to draw again.
        /// </summary>
        private TickerTextLayout? _textLayout;
        private TickerTextLayoutKey? _textLayoutKey;
        private TickerTextRenderKey? _renderKey;
        private BitmapCache? _bitmapCache;
        /// <summary>
        /// DPI scale the current _bitmapCache was built for; 0 while caching is off.
        /// </summary>
        private double _bitmapCacheScale;

        /// <summary>
        /// Set while an X animation is attached; StartAnimation reads it to decide whether to
        /// resume from the current offset.
        /// </summary>
        private bool _isAnimationRunning;
        /// <summary>
        /// Each start or stop increments this, and a Completed handler acts only if the value still
        /// equals the one captured when its animation began.
        /// </summary>
        private int _animationVersion;
        private CancellationTokenSource? _startupDelayCts;
        /// <summary>
        /// -1 means no clip is set, so the next UpdateClip with a positive size always builds one.
        /// </summary>
        private double _clipWidth = -1;
        private double _clipHeight = -1;
        /// <summary>
        /// Cleared while a startup delay is pending, which keeps CanAnimate false until the delay
        /// finishes.
        /// </summary>
        private bool _startupDelayCompleted = true;

        public TickerTextBlock()
        {
            // Adding the container to the VisualCollection makes it this element's visual child;
            // the text visual is nested under it.
            _visuals = new VisualCollection(this)
            {
                _tickerVisual
            };

            _tickerTransform.Children.Add(_scrollTransform);
            _tickerTransform.Children.Add(_verticalTransform);

            _tickerVisual.Transform = _tickerTransform;
            _tickerVisual.Children.Add(_textVisual);
            // ApplyBitmapCache is called again before each draw, so the cache is rebuilt if the
            // DPI scale later differs from the one seen here.
            ApplyBitmapCache();

            // Besides ClipToBounds, UpdateClip sets an explicit Clip rectangle matching the actual
            // size.
            ClipToBounds = true;
            IsHitTestVisible = false;
            SnapsToDevicePixels = false;
            UseLayoutRounding = false;
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Ideal);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Grayscale);

            // Each Loaded starts the delay from scratch, so a reloaded ticker waits the full delay
            // again before scrolling.
            Loaded += (_, _) =>
            {
                StartAfterStartupDelay();
            };
            Unloaded += (_, _) =>
            {
                // Cancelling first makes a pending delay return without starting; StopAnimation
                // then detaches the X animation.
                CancelStartupDelay();
                StopAnimation();
            };
            // Hiding stops the scroll; showing again restarts it from the beginning instead of
            // resuming.
            IsVisibleChanged += (_, _) => UpdateVisibilityState();
            // A new size can change the plan's From and To, so the animation is rebuilt and
            // resumes at the current offset if that offset still lies in the new range.
            SizeChanged += (_, _) =>
            {
                UpdateClip();
                UpdateAnimation(false);
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public double TickerFontSize
        {
            get => (double)GetValue(TickerFontSizeProperty);
            set => SetValue(TickerFontSizeProperty, value);
        }

        public string TickerFontFamily
        {
            get => (string)GetValue(TickerFontFamilyProperty);
            set => SetValue(TickerFontFamilyProperty, value);
        }

        public FontWeight TickerFontWeight
        {
            get => (FontWeight)GetValue(TickerFontWeightProperty);
            set => SetValue(TickerFontWeightProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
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

        public double Speed
        {
            get => (double)GetValue(SpeedProperty);
            set => SetValue(SpeedProperty, value);
        }

        public int ScrollFrameRate
        {
            get => (int)GetValue(ScrollFrameRateProperty);
            set => SetValue(ScrollFrameRateProperty, value);
        }

        public int ResetKey
        {
            get => (int)GetValue(ResetKeyProperty);
            set => SetValue(ResetKeyProperty, value);
        }

        public int StartupDelayMilliseconds
        {
            get => (int)GetValue(StartupDelayMillisecondsProperty);
            set => SetValue(StartupDelayMillisecondsProperty, value);
        }

        public bool UseBitmapCache
        {
            get => (bool)GetValue(UseBitmapCacheProperty);
            set => SetValue(UseBitmapCacheProperty, value);
        }

        protected override int VisualChildrenCount => _visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= _visuals.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            return _visuals[index];
        }

        private static void OnTickerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TickerTextBlock)d).UpdateText();
        }

        private static void OnTickerResetKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TickerTextBlock)d).RestartAnimation();
        }

        /// <summary>
        /// When the element is not loaded, the Loaded handler picks up the new delay later.
        /// </summary>
        private static void OnStartupDelayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TickerTextBlock ticker = (TickerTextBlock)d;

            if (ticker.IsLoaded)
            {
                ticker.StartAfterStartupDelay();
            }
        }

        private static void OnTickerBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TickerTextBlock)d).RedrawTextWithoutRestarting();
        }

        /// <summary>
        /// Clearing _renderKey forces a redraw even with unchanged brushes and layout, because the
        /// text visual's cache mode has changed.
        /// </summary>
        private static void OnBitmapCacheSettingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TickerTextBlock ticker = (TickerTextBlock)d;
            ticker._renderKey = null;
            ticker.ApplyBitmapCache();
            ticker.RedrawTextWithoutRestarting();
        }

        private void UpdateText()
        {
            UpdateAnimation(false);
        }

        /// <summary>
        /// Does nothing while the ticker cannot animate or has nothing to draw; the new brush is
        /// then used the next time UpdateAnimation draws.
        /// </summary>
        private void RedrawTextWithoutRestarting()
        {
            // ブラシ変更は描画内容だけを差し替え、x オフセットとアニメーションは残す。
            if (!CanAnimate() || ActualWidth <= 0 || _textLayout is null || _textLayout.Width <= 0 || string.IsNullOrWhiteSpace(Text))
            {
                return;
            }

            EnsureTextVisualRendered();
        }

        private void RestartAnimation()
        {
            UpdateAnimation(true);
        }

        /// <summary>
        /// Runs as async void on the UI thread; each call cancels the previous token source, so
        /// only the latest delay can start the animation.
        /// </summary>
        private async void StartAfterStartupDelay()
        {
            CancelStartupDelay();

            int delayMilliseconds = GetStartupDelayMilliseconds();
            // A clamped delay of 0 counts as already completed and restarts at once.
            _startupDelayCompleted = delayMilliseconds <= 0;

            if (_startupDelayCompleted)
            {
                RestartAnimation();
                return;
            }

            _startupDelayCts = new CancellationTokenSource();
            CancellationToken cancellationToken = _startupDelayCts.Token;

            try
            {
                await Task.Delay(delayMilliseconds, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            // Guards against the element being unloaded while the delay was running.
            if (cancellationToken.IsCancellationRequested || !IsLoaded)
            {
                return;
            }

            _startupDelayCompleted = true;
            RestartAnimation();
        }

        /// <summary>
        /// If the ticker cannot animate, this only stops and leaves the last drawing in place. For
        /// zero width, empty text or an empty layout it also clears the drawing and resets the
        /// offset, so stale text is not left on screen.
        /// </summary>
        private void UpdateAnimation(bool restartFromBeginning)
        {
            if (!CanAnimate())
            {
                StopAnimation();
                return;
            }

            UpdateClip();

            // Whitespace-only text counts as empty, so "   " clears the ticker.
            if (ActualWidth <= 0 || string.IsNullOrWhiteSpace(Text))
            {
                StopAnimation();
                ClearTextVisuals();
                SetVisualOffset(0);
                return;
            }

            // Must run before StartAnimation, which reads the layout width and height for the plan
            // and the vertical centring.
            BuildTextLayout();

            if (_textLayout is null || _textLayout.Width <= 0)
            {
                StopAnimation();
                ClearTextVisuals();
                SetVisualOffset(0);
                return;
            }

            StartAnimation(restartFromBeginning);
        }

        /// <summary>
        /// RenderAtScale never drops below 1.0; at a 1.5 scale the cache renders at 1.5, so the
        /// cached text is not stretched from a 1.0 bitmap.
        /// </summary>
        private BitmapCache CreateBitmapCache(double dpiScale) =>
            new BitmapCache
            {
                EnableClearType = false,
                RenderAtScale = Math.Max(1.0, dpiScale),
                SnapsToDevicePixels = false
            };

        /// <summary>
        /// Turning caching off drops the cache object, so turning it back on always builds a fresh
        /// one for the current scale.
        /// </summary>
        private void ApplyBitmapCache()
        {
            if (!UseBitmapCache)
            {
                _textVisual.CacheMode = null;
                _bitmapCache = null;
                _bitmapCacheScale = 0;
                return;
            }

            double dpiScale = VisualTreeHelper.GetDpi(this).DpiScaleX;

            // Windows の表示倍率が変わったら、キャッシュを作り直す。
            if (_bitmapCache is null || Math.Abs(_bitmapCacheScale - dpiScale) > 0.001)
            {
                // Clearing _renderKey makes the next draw fill the new cache.
                _bitmapCache = CreateBitmapCache(dpiScale);
                _bitmapCacheScale = dpiScale;
                _renderKey = null;
            }

            _textVisual.CacheMode = _bitmapCache;
        }

        /// <summary>
        /// Size changes under half a DIP in both directions keep the existing clip geometry; a
        /// width going from 300.2 to 300.6 reuses it.
        /// </summary>
        private void UpdateClip()
        {
            if (ActualWidth <= 0 || ActualHeight <= 0)
            {
                Clip = null;
                _clipWidth = -1;
                _clipHeight = -1;
                return;
            }

            if (Math.Abs(_clipWidth - ActualWidth) < 0.5 &&
                Math.Abs(_clipHeight - ActualHeight) < 0.5)
            {
                return;
            }

            Clip = new RectangleGeometry(new MediaRect(0, 0, ActualWidth, ActualHeight));
            _clipWidth = ActualWidth;
            _clipHeight = ActualHeight;
        }

        /// <summary>
        /// The key combines text, font settings and pixels-per-DIP, so a move to a monitor with
        /// another DPI rebuilds the layout even for the same text. A new layout also invalidates
        /// the render key, and null Text is treated as an empty string.
        /// </summary>
        private void BuildTextLayout()
        {
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            double pixelsPerDip = dpi.PixelsPerDip;

            TickerTextLayoutKey key = new(
                Text ?? string.Empty,
                TickerFontFamily,
                TickerFontWeight,
                TickerFontSize,
                pixelsPerDip);

            if (_textLayoutKey == key)
            {
                return;
            }

            _textLayout = TickerTextLayoutBuilder.Create(
                key.Text,
                key.FontFamily,
                key.FontWeight,
                key.FontSize,
                Foreground,
                key.PixelsPerDip);

            _textLayoutKey = key;
            _renderKey = null;
        }

        /// <summary>
        /// Before Loaded this does nothing; StartAfterStartupDelay handles the first start.
        /// </summary>
        private void UpdateVisibilityState()
        {
            if (!IsLoaded)
            {
                return;
            }

            if (!IsVisible)
            {
                StopAnimation();
                return;
            }

            RestartAnimation();
        }

        /// <summary>
        /// Callers reach this only after checking that _textLayout is non-null.
        /// </summary>
        private void EnsureTextVisualRendered()
        {
            // 表示倍率と設定に合わせて、文字用の描画キャッシュを明示的に設定する。
            ApplyBitmapCache();

            // Two SolidColorBrush instances with the same colour and opacity give equal keys, so
            // swapping in an equal brush does not redraw.
            TickerTextRenderKey key = TickerTextRenderKey.Create(_textLayout, Foreground, Stroke, StrokeThickness);

            if (_renderKey == key)
            {
                return;
            }

            TickerTextVisualRenderer.Render(_textVisual, _textLayout, Foreground, Stroke, StrokeThickness);
            _renderKey = key;
        }

        private void ClearTextVisuals()
        {
            TickerTextVisualRenderer.Clear(_textVisual);
            _renderKey = null;
        }

        /// <summary>
        /// Also resets the scroll Y and recomputes the centring offset, since the element or layout
        /// height may have changed.
        /// </summary>
        private void SetVisualOffset(double x)
        {
            _scrollTransform.X = x;
            _scrollTransform.Y = 0;
            UpdateVisualY();
        }

        private void UpdateVisualY()
        {
            // Y方向のずれをスクロール中に直さないため、スクロールと清書位置を分ける。
            _verticalTransform.X = 0;
            _verticalTransform.Y = GetVisualY();
        }

        /// <summary>
        /// Centres the layout vertically: an element 40 high with a layout 24 high gives 8, and a
        /// layout taller than the element gives 0, so its top aligns instead of going negative.
        /// </summary>
        private double GetVisualY()
        {
            return Math.Max(0, (ActualHeight - (_textLayout?.Height ?? 0)) / 2);
        }

        /// <summary>
        /// The previous offset is read before StopAnimation, because removing the animation makes X
        /// return to its base value.
        /// </summary>
        private void StartAnimation(bool restartFromBeginning)
        {
            bool wasRunning = _isAnimationRunning;
            double previousOffset = _scrollTransform.X;

            StopAnimation();

            TickerAnimationPlan? animationPlan = TickerAnimationPlan.Create(
                ActualWidth,
                _textLayout?.Width ?? 0,
                Speed);

            // A null plan leaves the text static at offset 0 but still drawn.
            if (animationPlan is null)
            {
                SetVisualOffset(0);
                EnsureTextVisualRendered();
                return;
            }

            EnsureTextVisualRendered();

            // Resuming applies only to a ticker that was already running and was not asked to
            // restart; first starts and restarts begin at From.
            double from = restartFromBeginning || !wasRunning
                ? animationPlan.Value.From
                : ClampScrollOffset(previousOffset, animationPlan.Value);

            SetVisualOffset(from);
            UpdateVisualY();
            // Resuming exactly at From (within 0.5 px) starts the endless loop directly; otherwise
            // one partial pass runs first.
            BeginScrollAnimation(animationPlan.Value, from, IsAtStartOffset(from, animationPlan.Value));
        }

        /// <summary>
        /// A partial pass gets a duration proportional to its remaining distance so its speed
        /// matches a full pass, and its Completed handler hands over to BeginFullLoop.
        /// </summary>
        private void BeginScrollAnimation(TickerAnimationPlan animationPlan, double from, bool repeatForever)
        {
            double durationSeconds = repeatForever
                ? animationPlan.DurationSeconds
                : CalculateRemainingDurationSeconds(animationPlan, from);

            DoubleAnimation animation = new()
            {
                From = from,
                To = animationPlan.To,
                Duration = new Duration(TimeSpan.FromSeconds(durationSeconds)),
                RepeatBehavior = repeatForever ? RepeatBehavior.Forever : new RepeatBehavior(1),
                FillBehavior = FillBehavior.HoldEnd
            };

            Timeline.SetDesiredFrameRate(animation, GetScrollFrameRate());

            // Captured by the Completed closure, so any later stop or start turns that handler
            // into a no-op.
            int animationVersion = ++_animationVersion;

            if (!repeatForever)
            {
                animation.Completed += (_, _) =>
                {
                    if (_animationVersion == animationVersion && CanAnimate())
                    {
                        BeginFullLoop(animationPlan);
                    }
                };
            }

            _isAnimationRunning = true;
            _scrollTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        /// <summary>
        /// Removes the finished partial animation, whose HoldEnd kept X at To, before resetting the
        /// offset to From and starting the endless loop.
        /// </summary>
        private void BeginFullLoop(TickerAnimationPlan animationPlan)
        {
            if (!CanAnimate())
            {
                StopAnimation();
                return;
            }

            _scrollTransform.BeginAnimation(TranslateTransform.XProperty, null);
            _isAnimationRunning = false;
            SetVisualOffset(animationPlan.From);
            UpdateVisualY();
            BeginScrollAnimation(animationPlan, animationPlan.From, repeatForever: true);
        }

        /// <summary>
        /// Incrementing the version first invalidates any pending Completed handler; removing the
        /// animation returns X to the base value last set by SetVisualOffset.
        /// </summary>
        private void StopAnimation()
        {
            _animationVersion++;
            _scrollTransform.BeginAnimation(TranslateTransform.XProperty, null);
            _isAnimationRunning = false;
        }

        private bool CanAnimate()
        {
            // 非表示中は視覚ツリー側の動きも止まり、復帰時も常に先頭から始める。
            return IsLoaded && IsVisible && _startupDelayCompleted;
        }

        private int GetStartupDelayMilliseconds()
        {
            return Math.Clamp(
                StartupDelayMilliseconds,
                MinimumStartupDelayMilliseconds,
                MaximumStartupDelayMilliseconds);
        }

        private void CancelStartupDelay()
        {
            _startupDelayCts?.Cancel();
            _startupDelayCts?.Dispose();
            _startupDelayCts = null;
        }

        private int GetScrollFrameRate()
        {
            return Math.Clamp(
                ScrollFrameRate,
                MinimumScrollFrameRate,
                MaximumScrollFrameRate);
        }

        /// <summary>
        /// Maps an offset from the old plan into the new one. With From 500 and To -300, 120 stays
        /// 120, while 600, -300 and NaN all become 500, so any offset outside (To, From] restarts
        /// the pass.
        /// </summary>
        private static double ClampScrollOffset(double offset, TickerAnimationPlan animationPlan)
        {
            if (!double.IsFinite(offset))
            {
                return animationPlan.From;
            }

            if (offset > animationPlan.From)
            {
                return animationPlan.From;
            }

            if (offset <= animationPlan.To)
            {
                return animationPlan.From;
            }

            return offset;
        }

        /// <summary>
        /// Half-pixel tolerance: 499.7 against a From of 500 counts as the start.
        /// </summary>
        private static bool IsAtStartOffset(double offset, TickerAnimationPlan animationPlan)
        {
            return Math.Abs(offset - animationPlan.From) < 0.5;
        }

        /// <summary>
        /// Speed comes from the full plan: a Period of 400 over 8 s gives 50 px/s, so going from
        /// -100 to a To of -300 leaves 200 px and takes 4 s. At least 1 px is used, so the duration
        /// is never zero or negative.
        /// </summary>
        private static double CalculateRemainingDurationSeconds(TickerAnimationPlan animationPlan, double from)
        {
            double pixelsPerSecond = animationPlan.Period / animationPlan.DurationSeconds;
            double remainingPixels = Math.Max(1.0, from - animationPlan.To);

            return remainingPixels / pixelsPerSecond;
        }

        /// <summary>
        /// Solid brushes compare by colour and opacity regardless of instance; other brush types
        /// compare by type name, the brush object and opacity.
        /// </summary>
        private readonly record struct BrushRenderKey(string Kind, Brush? Brush, System.Windows.Media.Color? Color, double Opacity)
        {
            public static BrushRenderKey Create(Brush brush)
            {
                if (brush is SolidColorBrush solidBrush)
                {
                    return new BrushRenderKey(
                        "SolidColorBrush",
                        null,
                        solidBrush.Color,
                        solidBrush.Opacity);
                }

                return new BrushRenderKey(
                    brush.GetType().FullName ?? string.Empty,
                    brush,
                    null,
                    brush.Opacity);
            }
        }

        private readonly record struct TickerTextLayoutKey(string Text, string FontFamily, FontWeight FontWeight, double FontSize, double PixelsPerDip);

        /// <summary>
        /// layout! assumes a non-null layout; equality covers the layout, both brush keys and the
        /// stroke thickness.
        /// </summary>
        private readonly record struct TickerTextRenderKey(TickerTextLayout Layout, BrushRenderKey Foreground, BrushRenderKey Stroke, double StrokeThickness)
        {
            public static TickerTextRenderKey Create(
                TickerTextLayout? layout,
                Brush foreground,
                Brush stroke,
                double strokeThickness)
            {
                return new TickerTextRenderKey(
                    layout!,
                    BrushRenderKey.Create(foreground),
                    BrushRenderKey.Create(stroke),
                    strokeThickness);
            }
        }
    }
}
