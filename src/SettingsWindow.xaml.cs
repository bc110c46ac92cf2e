using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock;

/// <summary>
/// Hosts the five settings tabs and applies every change live: each change schedules one short
/// debounced apply, which saves the tabs into the settings, applies language and theme, saves the
/// file and hands over to the main window.
/// </summary>
public partial class SettingsWindow : Window
{
    private const string OpenMeteoUrl = "https://open-meteo.com/";

    private readonly AppSettings _settings;
    private readonly SettingsService _settingsService;
    private readonly WeatherCacheService _cacheService;
    private readonly Action<bool> _applySettings;
    private readonly Action<WindowPlacementCorner> _moveToCorner;
    private readonly SettingsDisplayTabController _displayTabController;
    private readonly SettingsClockTabController _clockTabController;
    private readonly SettingsWeatherTabController _weatherTabController;
    private readonly DispatcherTimer _applyTimer = new() { Interval = TimeSpan.FromMilliseconds(300) };
    private bool _isLoadingSettings;

    /// <summary>
    /// Text boxes apply when they lose focus, not on each key, so a custom place is not checked
    /// half typed; this marks that a box was edited since.
    /// </summary>
    private bool _hasTextEdit;

    public SettingsWindow(
        AppSettings settings,
        SettingsService settingsService,
        WeatherCacheService cacheService,
        OpenMeteoGeocodingService geocodingService,
        Action<bool> applySettings,
        Action<WindowPlacementCorner> moveToCorner)
    {
        InitializeComponent();
        _settings = settings;
        _settingsService = settingsService;
        _cacheService = cacheService;
        _applySettings = applySettings;
        _moveToCorner = moveToCorner;

        _displayTabController = new SettingsDisplayTabController(SettingsDisplayTabElements.From(DisplayTab));
        _clockTabController = new SettingsClockTabController(ClockTab);
        _weatherTabController = new SettingsWeatherTabController(this, WeatherTab, geocodingService, ScheduleApplySettings);
        var displayModeController = new SettingsDisplayModeController(
            DisplayTab.DisplayModeCombo,
            _displayTabController,
            _clockTabController,
            _weatherTabController,
            () => _isLoadingSettings,
            ScheduleApplySettings);
        var colorController = new SettingsDisplayColorController(
            this,
            _displayTabController,
            DisplayTab.TextColorButton,
            DisplayTab.TextColorPreviewButton,
            DisplayTab.OutlineColorButton,
            DisplayTab.OutlineColorPreviewButton,
            DisplayTab.BackgroundColorButton,
            DisplayTab.BackgroundColorPreviewButton,
            () => _displayTabController.UiTheme,
            ScheduleApplySettings);
        var fontController = new SettingsDisplayFontController(
            this,
            _displayTabController,
            DisplayTab.SelectFontButton,
            () => _displayTabController.UiTheme,
            ScheduleApplySettings);
        var languageController = new SettingsLanguageComboController(
            DisplayTab.LanguageCombo,
            () => _isLoadingSettings,
            ScheduleApplySettings);

        _displayTabController.WireEvents();
        _weatherTabController.WireEvents();
        displayModeController.WireEvents();
        colorController.WireEvents();
        fontController.WireEvents();
        languageController.WireEvents();
        WireEvents();

        LoadSettings();
        RefreshApplicationInfo();
        UiThemeService.ApplyToSettingsWindow(this, _settings.UiTheme);
        SourceInitialized += (_, _) => WindowTitleBarThemeService.Apply(this, _settings.UiTheme);
        // The visual tree, which the theme walks, exists only once the window is loaded.
        Loaded += (_, _) => UiThemeService.ApplyToSettingsWindow(this, _settings.UiTheme);
        // A change still waiting for its apply is applied before the window goes.
        Closing += (_, _) =>
        {
            if (_applyTimer.IsEnabled || _hasTextEdit)
            {
                ApplySettings();
            }
        };
    }

    /// <summary>
    /// The tab controls' changes reach the window as routed events; the language combo (its own
    /// controller defers while the drop-down is open), the place search and the tab switch apply
    /// nothing here.
    /// </summary>
    private void WireEvents()
    {
        _applyTimer.Tick += (_, _) => ApplySettings();
        SettingsTabControl.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler((_, e) => OnSettingChanged(e)));
        SettingsTabControl.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler((_, e) => OnSettingChanged(e)));
        SettingsTabControl.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((_, e) => OnSettingChanged(e)));
        SettingsTabControl.AddHandler(RangeBase.ValueChangedEvent, new RoutedPropertyChangedEventHandler<double>((_, e) => OnSettingChanged(e)));
        SettingsTabControl.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((_, e) => OnSettingChanged(e)));
        SettingsTabControl.AddHandler(LostFocusEvent, new RoutedEventHandler((_, e) => OnSettingChanged(e)));

        WeatherTab.ClearCacheButton.Click += (_, _) => ClearCache();
        PlacementTab.MoveTopLeftButton.Click += (_, _) => _moveToCorner(WindowPlacementCorner.TopLeft);
        PlacementTab.MoveTopRightButton.Click += (_, _) => _moveToCorner(WindowPlacementCorner.TopRight);
        PlacementTab.MoveBottomLeftButton.Click += (_, _) => _moveToCorner(WindowPlacementCorner.BottomLeft);
        PlacementTab.MoveBottomRightButton.Click += (_, _) => _moveToCorner(WindowPlacementCorner.BottomRight);
        AboutTab.OpenMeteoLink.Click += (_, _) => OpenLink(OpenMeteoUrl);
    }

    private void OnSettingChanged(RoutedEventArgs e)
    {
        if (_isLoadingSettings || _displayTabController.IsRefreshingLocalizedTexts || _weatherTabController.IsSearchSource(e.OriginalSource))
        {
            return;
        }

        // Only check boxes, sliders, combo boxes and text boxes count: scroll bars, the combo
        // boxes' drop-down toggles and the tab control raise the same events.
        switch (e.OriginalSource)
        {
            case CheckBox:
                ScheduleApplySettings();
                break;
            case Slider slider:
                if (_displayTabController.IsSizeSliderSource(slider))
                {
                    _displayTabController.UpdateSizeLevelText();
                }

                ScheduleApplySettings();
                break;
            case ComboBox combo when !_displayTabController.IsLanguageComboSource(combo):
                ScheduleApplySettings();
                break;
            case TextBox when e.RoutedEvent == TextBoxBase.TextChangedEvent:
                _hasTextEdit = true;
                break;
            case TextBox when _hasTextEdit:
                ScheduleApplySettings();
                break;
            case TabControl when ReferenceEquals(e.OriginalSource, SettingsTabControl):
                // A tab shown for the first time is themed once its content is built.
                Dispatcher.BeginInvoke(() => UiThemeService.ApplyToSettingsWindow(this, _settings.UiTheme), DispatcherPriority.Loaded);
                break;
        }
    }

    private void ScheduleApplySettings()
    {
        if (_isLoadingSettings)
        {
            return;
        }

        _applyTimer.Stop();
        _applyTimer.Start();
    }

    private void LoadSettings()
    {
        _isLoadingSettings = true;
        try
        {
            _displayTabController.Load(_settings);
            _clockTabController.Load(_settings.Clock);
            _weatherTabController.Load(_settings.Weather);
            PlacementTab.TopMostCheck.IsChecked = _settings.Window.TopMost;
            PlacementTab.StrongTopMostCheck.IsChecked = _settings.Window.StrongTopMost;
            PlacementTab.MoveLockedCheck.IsChecked = _settings.Window.MoveLocked;
            PlacementTab.AvoidMouseCursorCheck.IsChecked = _settings.Window.AvoidMouseCursor;
        }
        finally
        {
            _isLoadingSettings = false;
        }
    }

    private void SaveSettings()
    {
        _displayTabController.Save(_settings);
        _clockTabController.Save(_settings.Clock);
        if (!_weatherTabController.TrySave(_settings.Weather))
        {
            AppMessageBoxService.ShowWarning(this, _weatherTabController.ErrorMessage);
        }

        _settings.Window.TopMost = PlacementTab.TopMostCheck.IsChecked == true;
        _settings.Window.StrongTopMost = PlacementTab.StrongTopMostCheck.IsChecked == true;
        _settings.Window.MoveLocked = PlacementTab.MoveLockedCheck.IsChecked == true;
        _settings.Window.AvoidMouseCursor = PlacementTab.AvoidMouseCursorCheck.IsChecked == true;
    }

    private void ApplySettings()
    {
        _applyTimer.Stop();
        _hasTextEdit = false;
        SaveSettings();

        var previousLanguage = LocalizationService.CurrentLanguage;
        LocalizationService.Apply(_settings.Language);
        var languageChanged = previousLanguage != LocalizationService.CurrentLanguage;
        if (languageChanged)
        {
            RefreshLocalizedTexts();
        }

        UiThemeService.ApplyToSettingsWindow(this, _settings.UiTheme);
        WindowTitleBarThemeService.Apply(this, _settings.UiTheme);
        _settingsService.Save(_settings);
        _applySettings(languageChanged);
    }

    /// <summary>
    /// Bound texts follow the language by themselves; this covers the texts set from code and the
    /// theme combo, whose shown selection is only re-read when it is selected again.
    /// </summary>
    private void RefreshLocalizedTexts()
    {
        _isLoadingSettings = true;
        try
        {
            _displayTabController.RefreshLocalizedTexts();
            _weatherTabController.RefreshLocalizedTexts();
            var themeIndex = DisplayTab.UiThemeCombo.SelectedIndex;
            DisplayTab.UiThemeCombo.SelectedIndex = -1;
            DisplayTab.UiThemeCombo.SelectedIndex = themeIndex;
            RefreshApplicationInfo();
        }
        finally
        {
            _isLoadingSettings = false;
        }
    }

    private void RefreshApplicationInfo()
    {
        AboutTab.VersionText.Text = ApplicationInfoTextService.VersionText;
        AboutTab.BuildText.Text = ApplicationInfoTextService.BuildText;
    }

    private void ClearCache()
    {
        _cacheService.Clear();
        AppMessageBoxService.ShowInformation(this, LocalizationService.Get("MessageCacheCleared"));
    }

    private void OpenLink(string url)
    {
        try
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            AppMessageBoxService.ShowWarning(this, LocalizationService.Format("MessageOpenLinkFailed", ex.Message));
        }
    }

    private void OnCloseClick(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
