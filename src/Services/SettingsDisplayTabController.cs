/*
 * Binds the display tab's controls to the display and clock parts of AppSettings. Load copies
 * stored values into the controls, Save reads them back, and the typed properties give the other
 * controllers one place to read and write mode, theme, language, font and colors. Color previews
 * and the background color box's enabled state are handled by an appearance preview controller
 * built from the same element set. ApplyPresetAppearance lets a preset overwrite the appearance
 * controls. RefreshLocalizedTexts rebuilds localized content while raising a flag that the mode
 * controller checks, so the rebuild is not taken as a user change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class SettingsDisplayTabController
{
    private readonly ComboBox _displayModeCombo;
    private readonly ComboBox _uiThemeCombo;
    private readonly ComboBox _languageCombo;
    private readonly CheckBox _startWithWindowsCheck;
    private readonly TextBox _fontFamilyBox;
    private readonly TextBlock _sizeLevelText;
    private readonly Slider _sizeSlider;
    private readonly CheckBox _boldCheck;
    private readonly TextBox _textColorBox;
    private readonly TextBox _outlineColorBox;
    private readonly Slider _outlineSlider;
    private readonly CheckBox _backgroundCheck;
    private readonly CheckBox _opaqueWindowCheck;
    private readonly TextBox _backgroundColorBox;
    private readonly SettingsDisplayAppearancePreviewController _appearancePreview;
    private readonly WindowsStartupService _startupService = new();
    /// <summary>
    /// True only while RefreshLocalizedTexts runs; other controllers read it through
    /// IsRefreshingLocalizedTexts.
    /// </summary>
    private bool _isRefreshingLocalizedTexts;

    public bool IsRefreshingLocalizedTexts => _isRefreshingLocalizedTexts;

    /// <summary>
    /// A null selection yields "Standard", so callers never receive null.
    /// </summary>
    public string DisplayMode => _displayModeCombo.SelectedValue?.ToString() ?? "Standard";

    /// <summary>
    /// The theme lives in each ComboBoxItem's Tag. No selection, a selected item that is not a
    /// ComboBoxItem, or a null Tag all give "System".
    /// </summary>
    public string UiTheme =>
        _uiThemeCombo.SelectedItem is ComboBoxItem item
            ? item.Tag?.ToString() ?? "System"
            : "System";

    public string Language
    {
        get
        {
            // When the combo holds LanguageChoice objects, the choice's code is returned directly.
            // Otherwise SelectedValue, possibly null, goes through the same normalization used on
            // load.
            if (_languageCombo.SelectedItem is LanguageChoice choice)
            {
                return choice.Code;
            }

            return LocalizationService.NormalizeLanguageSetting(_languageCombo.SelectedValue?.ToString());
        }
    }

    /// <summary>
    /// The getter normalizes the typed text and the setter formats it back. Assigning the property
    /// to itself, as RefreshLocalizedTexts does, therefore rewrites the box in its formatted form.
    /// </summary>
    public string FontFamily
    {
        get => FontFamilyService.NormalizeFontFamilySetting(_fontFamilyBox.Text);
        set => _fontFamilyBox.Text = FontFamilyService.FormatFontFamilySetting(value);
    }

    public string TextColor
    {
        get => _textColorBox.Text;
        set => _textColorBox.Text = value;
    }

    public string OutlineColor
    {
        get => _outlineColorBox.Text;
        set => _outlineColorBox.Text = value;
    }

    public string BackgroundColor
    {
        get => _backgroundColorBox.Text;
        set => _backgroundColorBox.Text = value;
    }

    public SettingsDisplayTabController(SettingsDisplayTabElements elements)
    {
        _displayModeCombo = elements.DisplayModeCombo;
        _uiThemeCombo = elements.UiThemeCombo;
        _languageCombo = elements.LanguageCombo;
        _startWithWindowsCheck = elements.StartWithWindowsCheck;
        _fontFamilyBox = elements.FontFamilyBox;
        _sizeLevelText = elements.SizeLevelText;
        _sizeSlider = elements.SizeSlider;
        _boldCheck = elements.BoldCheck;
        _textColorBox = elements.TextColorBox;
        _outlineColorBox = elements.OutlineColorBox;
        _outlineSlider = elements.OutlineSlider;
        _backgroundCheck = elements.BackgroundCheck;
        _opaqueWindowCheck = elements.OpaqueWindowCheck;
        _backgroundColorBox = elements.BackgroundColorBox;
        _appearancePreview = new SettingsDisplayAppearancePreviewController(elements);

        // Items are assigned here, before Load runs, because selecting by SelectedValue needs the
        // items to already exist.
        _displayModeCombo.ItemsSource = DisplayModePresetCatalog.All;
        _languageCombo.ItemsSource = LocalizationService.SupportedLanguages;
    }

    public void WireEvents()
    {
        _appearancePreview.WireEvents();
    }

    public void Load(AppSettings settings)
    {
        // The stored mode and language are normalized before they are used to select an item.
        _displayModeCombo.SelectedValue = DisplayModeService.NormalizePreset(settings.DisplayMode);
        SelectComboByTag(_uiThemeCombo, settings.UiTheme);
        _languageCombo.SelectedValue = LocalizationService.NormalizeLanguageSetting(settings.Language);
        // The startup state is read from WindowsStartupService rather than from AppSettings.
        _startWithWindowsCheck.IsChecked = _startupService.IsEnabled();
        _fontFamilyBox.Text = FontFamilyService.FormatFontFamilySetting(settings.Clock.FontFamily);
        // The stored level is clamped before it reaches the slider. The label is refreshed right
        // after because it is derived from the slider value.
        _sizeSlider.Value = DisplaySizeService.ClampLevel(settings.Clock.DisplaySizeLevel);
        UpdateSizeLevelText();
        _boldCheck.IsChecked = settings.Clock.Bold;
        _backgroundCheck.IsChecked = settings.Clock.BackgroundEnabled;
        _opaqueWindowCheck.IsChecked = settings.Clock.UseOpaqueWindow;
        _textColorBox.Text = settings.Clock.TextColor;
        _backgroundColorBox.Text = settings.Clock.BackgroundColor;
        _outlineColorBox.Text = settings.Clock.OutlineColor;
        _outlineSlider.Value = settings.Clock.OutlineThickness;
        // Runs after the check boxes and color boxes are filled, since the preview controller
        // reads the state they now hold.
        _appearancePreview.UpdateBackgroundColorEnabled();
        UpdateColorPreviews();
    }

    public void Save(AppSettings settings)
    {
        settings.DisplayMode = DisplayMode;
        settings.UiTheme = UiTheme;
        settings.Language = Language;
        // This writes directly through WindowsStartupService, so saving has an effect outside
        // AppSettings.
        _startupService.SetEnabled(_startWithWindowsCheck.IsChecked == true);
        settings.Clock.FontFamily = FontFamily;
        // The slider value is rounded and then clamped. For example, 2.6 becomes 3, and a value
        // beyond the clamp range is pulled back to its limit.
        settings.Clock.DisplaySizeLevel = DisplaySizeService.ClampLevel((int)Math.Round(_sizeSlider.Value));
        // FontSize is always saved as 48; the size the user chooses is carried by DisplaySizeLevel
        // instead.
        settings.Clock.FontSize = 48;
        settings.Clock.Bold = _boldCheck.IsChecked == true;
        settings.Clock.BackgroundEnabled = _backgroundCheck.IsChecked == true;
        settings.Clock.UseOpaqueWindow = _opaqueWindowCheck.IsChecked == true;
        settings.Clock.TextColor = _textColorBox.Text;
        // One text color box feeds all three text colors, so date and weather text always save
        // with the clock's text color.
        settings.Clock.DateTextColor = _textColorBox.Text;
        settings.Clock.WeatherTextColor = _textColorBox.Text;
        settings.Clock.BackgroundColor = _backgroundColorBox.Text;
        settings.Clock.OutlineColor = _outlineColorBox.Text;
        settings.Clock.OutlineThickness = _outlineSlider.Value;
        // The outline is always saved as enabled; only its thickness comes from the slider.
        settings.Clock.OutlineEnabled = true;
    }

    /// <summary>
    /// Touches only the appearance controls. Font, size, opaque window, theme, language and the
    /// startup check keep their current values.
    /// </summary>
    public void ApplyPresetAppearance(DisplayModePreset preset)
    {
        _boldCheck.IsChecked = preset.Bold;
        _textColorBox.Text = preset.TextColor;
        _outlineColorBox.Text = preset.OutlineColor;
        _outlineSlider.Value = preset.OutlineThickness;
        _backgroundCheck.IsChecked = preset.BackgroundEnabled;
        _backgroundColorBox.Text = preset.BackgroundColor;
        _appearancePreview.UpdateBackgroundColorEnabled();
        UpdateColorPreviews();
    }

    public void UpdateColorPreviews()
    {
        _appearancePreview.UpdateColorPreviews();
    }

    public void UpdateSizeLevelText()
    {
        var level = DisplaySizeService.ClampLevel((int)Math.Round(_sizeSlider.Value));
        // Levels -4 to 4 each get their own string, and any other value falls to SizeLarger4. For
        // example, a slider at 0.4 rounds to 0 and shows SizeStandard.
        _sizeLevelText.Text = level switch
        {
            -4 => LocalizationService.Get("SizeSmaller4"),
            -3 => LocalizationService.Get("SizeSmaller3"),
            -2 => LocalizationService.Get("SizeSmaller2"),
            -1 => LocalizationService.Get("SizeSmaller1"),
            0 => LocalizationService.Get("SizeStandard"),
            1 => LocalizationService.Get("SizeLarger1"),
            2 => LocalizationService.Get("SizeLarger2"),
            3 => LocalizationService.Get("SizeLarger3"),
            _ => LocalizationService.Get("SizeLarger4")
        };
    }

    /// <summary>
    /// Event sources are compared by reference, so a shared handler can tell whether the size
    /// slider or the language combo raised the event.
    /// </summary>
    public bool IsSizeSliderSource(object? source)
    {
        return ReferenceEquals(source, _sizeSlider);
    }

    public bool IsLanguageComboSource(object? source)
    {
        return ReferenceEquals(source, _languageCombo);
    }

    public void RefreshLocalizedTexts()
    {
        // The flag is cleared in finally so that an exception during the refresh cannot leave
        // later display-mode changes ignored.
        _isRefreshingLocalizedTexts = true;
        try
        {
            // The selection is captured first because clearing ItemsSource drops it. Setting
            // ItemsSource to null and back forces the items to be regenerated, and the mode is
            // then restored by value.
            var selectedMode = DisplayMode;
            _displayModeCombo.ItemsSource = null;
            _displayModeCombo.ItemsSource = DisplayModePresetCatalog.All;
            _displayModeCombo.SelectedValue = selectedMode;
            FontFamily = FontFamily;
            UpdateSizeLevelText();
            UpdateColorPreviews();
        }
        finally
        {
            _isRefreshingLocalizedTexts = false;
        }
    }

    /// <summary>
    /// Selects the first item whose Tag string equals tag, so a null tag matches the first item
    /// whose Tag is null. With no match, the first item is selected. The foreach cast expects every
    /// item to be a ComboBoxItem.
    /// </summary>
    private static void SelectComboByTag(ComboBox combo, string? tag)
    {
        foreach (ComboBoxItem comboItem in combo.Items)
        {
            if (comboItem.Tag?.ToString() == tag)
            {
                combo.SelectedItem = comboItem;
                return;
            }
        }

        combo.SelectedIndex = 0;
    }
}
