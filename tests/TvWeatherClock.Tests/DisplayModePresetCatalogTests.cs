/*
 * Checks DisplayModePresetCatalog lookup by key, the text-to-panel brightness gap of every preset
 * that draws a background, and the mode flags DisplayModeService derives from a display-mode name.
 */
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class DisplayModePresetCatalogTests
{
    [Theory]
    [InlineData("compactCLOCK", "CompactClock")]
    [InlineData(" DetailTicker ", "DetailTicker")]
    [InlineData("NoSuchMode", "Standard")]
    [InlineData("", "Standard")]
    public void GetMatchesKeysIgnoringCaseElseStandard(string displayMode, string expectedKey)
    {
        // Keys are matched after trimming and without regard to case, and an unknown or empty name
        // falls back to the Standard preset.
        Assert.Equal(expectedKey, DisplayModePresetCatalog.Get(displayMode).Key);
    }

    [Fact]
    public void PresetPanelsAreDarkBehindTheirText()
    {
        // The colour-brightness rule: text and panel differ by at least 125 of 255.
        static double Brightness(string hex)
        {
            // Drops the leading character and reads the rest as hex; the masks keep only the low
            // 24 bits, so an alpha byte in front does not count.
            var argb = Convert.ToUInt32(hex[1..], 16);
            return 0.299 * ((argb >> 16) & 0xFF) + 0.587 * ((argb >> 8) & 0xFF) + 0.114 * (argb & 0xFF);
        }

        // Only presets with BackgroundEnabled are checked, and the text must be the brighter one:
        // white text (255) on a black panel (0) passes with a gap of 255.
        Assert.All(
            DisplayModePresetCatalog.All.Where(preset => preset.BackgroundEnabled),
            preset => Assert.True(
                Brightness(preset.TextColor) - Brightness(preset.BackgroundColor) >= 125,
                preset.Key));
    }

    [Theory]
    [InlineData("compactclock", true, false, false)]
    [InlineData("Detail", false, true, false)]
    [InlineData("DetailTicker", false, true, true)]
    [InlineData("LiveStreaming", false, false, true)]
    [InlineData("Standard", false, false, false)]
    public void ModeFlagsFollowThePreset(string displayMode, bool clockOnly, bool detailed, bool ticker)
    {
        // Detail sets only the detailed flag, DetailTicker sets detailed and ticker, LiveStreaming
        // sets only ticker, and Standard sets none.
        Assert.Equal(
            (clockOnly, detailed, ticker),
            (DisplayModeService.IsClockOnly(displayMode), DisplayModeService.IsDetailed(displayMode), DisplayModeService.IsDetailTicker(displayMode)));
    }
}
