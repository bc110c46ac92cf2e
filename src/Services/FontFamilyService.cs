namespace TvWeatherClock.Services;

/// <summary>
/// The setting stores "System" for the interface language's default family; the settings box shows
/// it as "FontSystemDefault (family)" in the current language.
/// </summary>
public static class FontFamilyService
{
    private const string SystemFontFamily = "System";

    /// <summary>
    /// Blank text, "System" in any case, and the formatted system entry of any language give
    /// "System"; any other text is a family name and is kept trimmed.
    /// </summary>
    public static string NormalizeFontFamilySetting(string? text)
    {
        var trimmed = text?.Trim() ?? "";
        if (trimmed.Length == 0 || string.Equals(trimmed, SystemFontFamily, StringComparison.OrdinalIgnoreCase))
        {
            return SystemFontFamily;
        }

        // The label is read from every language, so a box formatted before a language switch
        // still reads back as "System".
        var isFormattedSystemEntry = LocalizationService.SupportedLanguages
            .Select(language => LocalizationService.GetForLanguage(language.Code, "FontSystemDefault") + " (")
            .Any(prefix => trimmed.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && trimmed.EndsWith(')'));
        return isFormattedSystemEntry ? SystemFontFamily : trimmed;
    }

    public static string FormatFontFamilySetting(string? setting)
    {
        var normalized = NormalizeFontFamilySetting(setting);
        return normalized == SystemFontFamily
            ? $"{LocalizationService.Get("FontSystemDefault")} ({ResolveSystemDefaultFontFamily(LocalizationService.CurrentLanguage)})"
            : normalized;
    }

    /// <summary>
    /// Windows' interface family for the language's script; Latin-script languages use Segoe UI.
    /// </summary>
    public static string ResolveSystemDefaultFontFamily(string language)
    {
        return LocalizationService.NormalizeLanguage(language) switch
        {
            LocalizationService.Japanese => "Yu Gothic UI",
            LocalizationService.Chinese => "Microsoft YaHei UI",
            LocalizationService.TraditionalChinese => "Microsoft JhengHei UI",
            LocalizationService.Korean => "Malgun Gothic",
            _ => "Segoe UI"
        };
    }
}
