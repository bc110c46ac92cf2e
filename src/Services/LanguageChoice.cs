namespace TvWeatherClock.Services;

/// <summary>
/// An entry of the language combo; the combo shows the display name and stores the code.
/// </summary>
public sealed record LanguageChoice(string Code, string DisplayName)
{
    public override string ToString() => DisplayName;
}
