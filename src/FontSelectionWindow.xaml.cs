/*
 * Dialog listing a system-default entry followed by every installed font family, sorted by display
 * name, with a search box that filters the list and sample time and date text that previews the
 * highlighted font. _fonts is built once and each search shows a subset of it with the first match
 * selected. The caller reads SelectedFontFamily, the chosen entry's setting value, after
 * DialogResult is true; if the dialog is cancelled it keeps the value passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Markup;
using TvWeatherClock.Services;

namespace TvWeatherClock;

public partial class FontSelectionWindow : Window
{
    /// <summary>
    /// Full list built once; search results are always drawn from it, so clearing the search
    /// restores every entry.
    /// </summary>
    private readonly IReadOnlyList<FontChoice> _fonts;

    public string SelectedFontFamily { get; private set; }

    public FontSelectionWindow(string currentFontFamily, string uiTheme)
    {
        InitializeComponent();
        SelectedFontFamily = currentFontFamily;
        _fonts = LoadFonts();
        FontListBox.ItemsSource = _fonts;
        SelectInitialFont(currentFontFamily);
        UiThemeService.ApplyToSettingsWindow(this, uiTheme);
        SourceInitialized += (_, _) => WindowTitleBarThemeService.Apply(this, uiTheme);
    }

    private static IReadOnlyList<FontChoice> LoadFonts()
    {
        // The default entry stores the marker "System" as its setting value, while its label shows
        // the localized text followed by the resolved family name in parentheses.
        var systemDefaultFontFamily = FontFamilyService.ResolveSystemDefaultFontFamily(LocalizationService.CurrentLanguage);
        var systemDefault = new FontChoice(
            new FontFamily(systemDefaultFontFamily),
            LocalizationService.Get("FontSystemDefault") + " (" + systemDefaultFontFamily + ")",
            "System");

        // Only the installed fonts are sorted, with a case-insensitive comparer for the current
        // culture; the default entry is concatenated in front so it stays first.
        return new[] { systemDefault }
            .Concat(
                Fonts.SystemFontFamilies
                    .Select(fontFamily => new FontChoice(
                        fontFamily,
                        GetDisplayName(fontFamily),
                        fontFamily.Source))
                    .OrderBy(font => font.DisplayName, StringComparer.Create(LocalizationService.Culture, true))
                    .ToArray())
            .ToArray();
    }

    /// <summary>
    /// Prefers the family name in the UI culture, then US English, then the raw Source string.
    /// </summary>
    private static string GetDisplayName(FontFamily fontFamily)
    {
        var language = XmlLanguage.GetLanguage(LocalizationService.Culture.IetfLanguageTag);
        if (fontFamily.FamilyNames.TryGetValue(language, out var localized))
        {
            return localized;
        }

        if (fontFamily.FamilyNames.TryGetValue(XmlLanguage.GetLanguage("en-us"), out var english))
        {
            return english;
        }

        return fontFamily.Source;
    }

    private void SelectInitialFont(string currentFontFamily)
    {
        // The normalized setting is compared, ignoring case, against the setting value, label and
        // Source of each entry; with no match the first entry, the system default, is selected.
        var normalized = FontFamilyService.NormalizeFontFamilySetting(currentFontFamily);
        var match = _fonts.FirstOrDefault(font =>
            string.Equals(font.SettingValue, normalized, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(font.DisplayName, normalized, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(font.FontFamily.Source, normalized, StringComparison.OrdinalIgnoreCase));

        FontListBox.SelectedItem = match ?? _fonts.FirstOrDefault();
        FontListBox.ScrollIntoView(FontListBox.SelectedItem);
        UpdatePreview();
    }

    private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        var query = SearchBox.Text.Trim();
        // A blank or whitespace-only query restores the full list; otherwise any entry whose
        // label, Source or setting value contains the query, ignoring case, is kept.
        IReadOnlyList<FontChoice> filtered = string.IsNullOrWhiteSpace(query)
            ? _fonts
            : _fonts
                .Where(font =>
                    font.DisplayName.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                    font.FontFamily.Source.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                    font.SettingValue.Contains(query, StringComparison.OrdinalIgnoreCase))
                .ToArray();

        FontListBox.ItemsSource = filtered;
        // The first result is selected so the preview and OK act on a visible entry; with no
        // results the selection is null, UpdatePreview leaves the previous preview font, and OK
        // does nothing.
        FontListBox.SelectedItem = filtered.FirstOrDefault();
        UpdatePreview();
    }

    private void OnFontSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UpdatePreview();
    }

    private void OnFontListDoubleClick(object sender, MouseButtonEventArgs e)
    {
        AcceptSelection();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        AcceptSelection();
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    /// <summary>
    /// Shared by OK and double-click; with nothing selected the dialog stays open.
    /// </summary>
    private void AcceptSelection()
    {
        if (FontListBox.SelectedItem is not FontChoice choice)
        {
            return;
        }

        SelectedFontFamily = choice.SettingValue;
        DialogResult = true;
    }

    private void UpdatePreview()
    {
        if (FontListBox.SelectedItem is not FontChoice choice)
        {
            return;
        }

        PreviewTimeText.FontFamily = choice.FontFamily;
        PreviewDateText.FontFamily = choice.FontFamily;
    }

    /// <summary>
    /// SettingValue is what gets returned to the caller; FontFamily drives the preview.
    /// </summary>
    private sealed record FontChoice(FontFamily FontFamily, string DisplayName, string SettingValue);
}
