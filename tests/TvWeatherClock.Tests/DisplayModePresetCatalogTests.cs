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
        Assert.Equal(expectedKey, DisplayModePresetCatalog.Get(displayMode).Key);
    }

    [Theory]
    [InlineData("compactclock", true, false, false)]
    [InlineData("Detail", false, true, false)]
    [InlineData("DetailTicker", false, true, true)]
    [InlineData("LiveStreaming", false, false, true)]
    [InlineData("Standard", false, false, false)]
    public void ModeFlagsFollowThePreset(string displayMode, bool clockOnly, bool detailed, bool ticker)
    {
        Assert.Equal(
            (clockOnly, detailed, ticker),
            (DisplayModeService.IsClockOnly(displayMode), DisplayModeService.IsDetailed(displayMode), DisplayModeService.IsDetailTicker(displayMode)));
    }
}
