namespace TvWeatherClock.Services;

public sealed record LocalizationLanguage(
    string Code,
    string DisplayName,
    string OpenMeteoLanguageCode,
    IReadOnlySet<string> Aliases,
    IReadOnlyDictionary<string, string> Strings)
{
    /// <summary>
    /// True for the code itself or one of the aliases, ignoring case.
    /// </summary>
    public bool Matches(string language)
        => string.Equals(Code, language, StringComparison.OrdinalIgnoreCase) || Aliases.Contains(language);
}
