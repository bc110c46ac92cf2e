/*
 * Checks that the localized System font entry is read back as the stored value System after the UI
 * language changes, and that other names are trimmed.
 */
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class FontFamilyServiceTests : IDisposable
{
    /// <summary>
    /// LocalizationService is static, so English is restored after each test.
    /// </summary>
    public void Dispose() => LocalizationService.Apply(LocalizationService.English);

    [Fact]
    public void SystemEntryShownInOneLanguageReadsBackInAnother()
    {
        LocalizationService.Apply(LocalizationService.Japanese);
        var shown = FontFamilyService.FormatFontFamilySetting("System");
        LocalizationService.Apply(LocalizationService.German);

        Assert.Equal($"{LocalizationService.GetForLanguage(LocalizationService.Japanese, "FontSystemDefault")} (Yu Gothic UI)", shown);
        Assert.Equal("System", FontFamilyService.NormalizeFontFamilySetting(shown));
        Assert.Equal("Meiryo", FontFamilyService.NormalizeFontFamilySetting(" Meiryo "));
        Assert.Equal("System", FontFamilyService.NormalizeFontFamilySetting(""));
    }
}
