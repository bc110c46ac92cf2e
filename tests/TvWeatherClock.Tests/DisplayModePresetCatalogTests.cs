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
}
