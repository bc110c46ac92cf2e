/*
 * Bundles the display tab's WPF controls (mode, theme and language pickers, font, size, colours,
 * outline and background settings) into one immutable record, so refresh code can take them as a
 * single value instead of many separate fields. The record holds references to the tab's live
 * control instances, not copies, so changes made through it show up on the tab itself.
 */
using System.Windows.Controls;
using TvWeatherClock.SettingsTabs;

namespace TvWeatherClock.Services;

/// <summary>
/// Groups field dependencies for SettingsWindow display tab UI refresh flow.
/// </summary>
public sealed record SettingsDisplayTabElements(
    ComboBox DisplayModeCombo,
    ComboBox UiThemeCombo,
    ComboBox LanguageCombo,
    CheckBox StartWithWindowsCheck,
    TextBox FontFamilyBox,
    TextBlock SizeLevelText,
    Slider SizeSlider,
    CheckBox BoldCheck,
    TextBox TextColorBox,
    Button TextColorPreviewButton,
    Border TextColorPreviewChip,
    TextBox OutlineColorBox,
    Button OutlineColorPreviewButton,
    Border OutlineColorPreviewChip,
    Slider OutlineSlider,
    CheckBox BackgroundCheck,
    CheckBox OpaqueWindowCheck,
    DockPanel BackgroundColorPanel,
    TextBox BackgroundColorBox,
    Button BackgroundColorPreviewButton,
    Border BackgroundColorPreviewChip)
{
    /// <summary>
    /// Arguments are positional and must follow the record's parameter order; same-typed
    /// neighbours, such as the three ComboBoxes or the colour TextBoxes, would still compile if
    /// swapped.
    /// </summary>
    public static SettingsDisplayTabElements From(SettingsDisplayTab tab) =>
        new(
            tab.DisplayModeCombo,
            tab.UiThemeCombo,
            tab.LanguageCombo,
            tab.StartWithWindowsCheck,
            tab.FontFamilyBox,
            tab.SizeLevelText,
            tab.SizeSlider,
            tab.BoldCheck,
            tab.TextColorBox,
            tab.TextColorPreviewButton,
            tab.TextColorPreviewChip,
            tab.OutlineColorBox,
            tab.OutlineColorPreviewButton,
            tab.OutlineColorPreviewChip,
            tab.OutlineSlider,
            tab.BackgroundCheck,
            tab.OpaqueWindowCheck,
            tab.BackgroundColorPanel,
            tab.BackgroundColorBox,
            tab.BackgroundColorPreviewButton,
            tab.BackgroundColorPreviewChip);
}
