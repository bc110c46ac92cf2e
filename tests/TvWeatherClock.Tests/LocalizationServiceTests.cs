/*
 * Exercises the static LocalizationService: switching the active language and the events this
 * raises, normalizing language codes and settings, string lookup with its fallbacks, and the wind
 * and temperature units each language uses. Every test starts and ends in English because this
 * state is shared between tests.
 */
using System.ComponentModel;
using System.Globalization;
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class LocalizationServiceTests : IDisposable
{
    public LocalizationServiceTests() => LocalizationService.Apply(LocalizationService.English);

    public void Dispose() => LocalizationService.Apply(LocalizationService.English);

    [Fact]
    public void ApplySwitchesLanguageAndRaisesChangedOnlyOnAChange()
    {
        var changes = 0;
        var refreshes = 0;
        EventHandler onChanged = (_, _) => changes++;
        PropertyChangedEventHandler onRefresh = (_, _) => refreshes++;
        LocalizationService.LanguageChanged += onChanged;
        LocalizationService.BindingSource.PropertyChanged += onRefresh;
        try
        {
            // The first call is trimmed and its case corrected to ja-JP, so it counts as a change;
            // the second names the same language, so LanguageChanged fires once while the binding
            // source refreshes on both calls.
            LocalizationService.Apply(" JA-jp ");
            LocalizationService.Apply("ja-JP");
        }
        finally
        {
            LocalizationService.LanguageChanged -= onChanged;
            LocalizationService.BindingSource.PropertyChanged -= onRefresh;
        }

        Assert.Equal((1, 2), (changes, refreshes));
        // Apply also sets the service culture and the thread's CurrentUICulture.
        Assert.Equal(("ja-JP", "ja-JP", "ja-JP"), (LocalizationService.CurrentLanguage, LocalizationService.Culture.Name, CultureInfo.CurrentUICulture.Name));
        Assert.Equal("閉じる", LocalizationService.BindingSource["ButtonClose"]);
    }

    [Theory]
    [InlineData(" ZH-TW ", "zh-TW")]
    [InlineData("pt-br", "pt-PT")]
    [InlineData("en", "en-US")]
    [InlineData("fr-CA", "fr-FR")]
    [InlineData(null, "en-US")]
    [InlineData("klingon", "en-US")]
    public void NormalizeLanguageGivesACodeOrEnglish(string? language, string expected)
    {
        // A regional variant without its own table maps to one of the same language (pt-br to
        // pt-PT, fr-CA to fr-FR), a bare en becomes en-US, and null or unknown codes become en-US.
        Assert.Equal(expected, LocalizationService.NormalizeLanguage(language!));
    }

    [Theory]
    [InlineData("", "System")]
    [InlineData(" SYSTEM ", "System")]
    [InlineData("EN-gb", "en-GB")]
    [InlineData("klingon", "System")]
    public void NormalizeLanguageSettingKeepsSystem(string language, string expected)
    {
        // Unlike NormalizeLanguage, empty and unknown input become System rather than English, and
        // a supported code such as en-GB keeps its region.
        Assert.Equal(expected, LocalizationService.NormalizeLanguageSetting(language));
    }

    [Fact]
    public void GetFallsBackToTheKeyItself()
    {
        Assert.Equal("Close", LocalizationService.Get("ButtonClose"));
        // Key lookup is case-sensitive: a key in the wrong case is not found and is returned
        // unchanged.
        Assert.Equal("buttonclose", LocalizationService.Get("buttonclose"));
        Assert.Equal("Close", LocalizationService.GetForLanguage(null, "ButtonClose"));
        Assert.Equal("Fermer", LocalizationService.GetForLanguage("fr", "ButtonClose"));
        // GetForLanguage reads another language's table without switching the active language.
        Assert.Equal(LocalizationService.English, LocalizationService.CurrentLanguage);
    }

    [Theory]
    [InlineData("en-US", "mph", 22.37, "℉", 68)]
    [InlineData("en-GB", "mph", 22.37, "℃", 20)]
    [InlineData("de-DE", "km/h", 36, "°C", 20)]
    [InlineData("ja-JP", "m/s", 10, "℃", 20)]
    public void UnitsFollowTheLanguage(string language, string windUnit, double wind, string temperatureUnit, double temperature)
    {
        LocalizationService.Apply(language);

        Assert.Equal((windUnit, temperatureUnit), (LocalizationService.GetWindSpeedUnit(), LocalizationService.GetTemperatureUnit()));
        // The input is 10 m/s and 20 °C, compared to six decimals: German gives 10 × 3.6 = 36
        // km/h, Japanese keeps m/s, and only en-US turns 20 °C into 20 × 9/5 + 32 = 68 °F.
        Assert.Equal(wind, LocalizationService.ConvertWindSpeed(10), 6);
        Assert.Equal(temperature, LocalizationService.ConvertTemperature(20), 6);
    }
}
