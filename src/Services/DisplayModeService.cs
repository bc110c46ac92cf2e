namespace TvWeatherClock.Services;

public static class DisplayModeService
{
    private const string DefaultPreset = "Standard";

    /// <summary>
    /// Gives a preset Key in its exact casing, matched ignoring case and surrounding spaces;
    /// blank or unknown text gives Standard.
    /// </summary>
    public static string NormalizePreset(string? displayMode)
    {
        var name = displayMode?.Trim();
        return DisplayModePresetCatalog.All
            .FirstOrDefault(preset => string.Equals(preset.Key, name, StringComparison.OrdinalIgnoreCase))
            ?.Key ?? DefaultPreset;
    }

    /// <summary>
    /// Compact Clock shows the time alone.
    /// </summary>
    public static bool IsClockOnly(string? displayMode) => NormalizePreset(displayMode) == "CompactClock";

    /// <summary>
    /// The two "Detailed Info" presets add humidity, wind, precipitation and three days.
    /// </summary>
    public static bool IsDetailed(string? displayMode) => NormalizePreset(displayMode) is "Detail" or "DetailTicker";

    /// <summary>
    /// The two "(Ticker)" presets run the scrolling ticker.
    /// </summary>
    public static bool IsDetailTicker(string? displayMode) => NormalizePreset(displayMode) is "DetailTicker" or "LiveStreaming";
}
