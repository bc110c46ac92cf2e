/*
 * Supplies the fixed set of display-mode presets, each a key, a localized display name and clock,
 * weather and text-styling settings. Every preset is built by CreatePreset, whose parameter
 * defaults describe the standard look, so each entry names only the settings it changes. Get maps
 * a stored mode string to one preset, falling back to the standard preset when nothing matches.
 */
namespace TvWeatherClock.Services;

public static class DisplayModePresetCatalog
{
    /// <summary>
    /// These must stay compile-time constants because CreatePreset uses them as optional-parameter
    /// defaults.
    /// </summary>
    private const string DefaultTextColor = "#FFFFFFFF";
    private const string DefaultOutlineColor = "#FF20252C";
    private const double DefaultOutlineThickness = 3.0;
    private const string DefaultBackgroundColor = "#AA102040";

    /// <summary>
    /// The preset is rebuilt on every read, and Get returns it whenever a mode has no match.
    /// </summary>
    private static DisplayModePreset StandardPreset =>
        CreatePreset(
            "Standard",
            LocalizationService.Get("DisplayModeStandard"));

    /// <summary>
    /// Each read builds a new list and looks up every display name again, so the names follow the
    /// language active at that moment. Keys must stay distinct, because Get turns this list into a
    /// dictionary and a repeated key would make it throw. Entries such as Detail and DetailTicker
    /// pass no overrides, so their settings equal Standard's.
    /// </summary>
    public static IReadOnlyList<DisplayModePreset> All =>
    [
        StandardPreset,
        CreatePreset(
            "TelevisionSubtitle",
            LocalizationService.Get("DisplayModeTelevisionSubtitle"),
            outlineThickness: 4.0),
        CreatePreset(
            "SoftDisplay",
            LocalizationService.Get("DisplayModeSoftDisplay"),
            textColor: "#FFF4F7FA",
            outlineColor: "#CC1F242A",
            backgroundEnabled: true,
            backgroundColor: "#6F102040"),
        CreatePreset(
            "CompactClock",
            LocalizationService.Get("DisplayModeCompactClock"),
            showDate: false,
            showDayOfWeek: false,
            weatherEnabled: false),
        CreatePreset(
            "Detail",
            LocalizationService.Get("DisplayModeDetail")),
        CreatePreset(
            "DetailTicker",
            LocalizationService.Get("DisplayModeDetailTicker")),
        CreatePreset(
            "HighVisibility",
            LocalizationService.Get("DisplayModeHighVisibility"),
            outlineColor: "#FF000000",
            outlineThickness: 5.0,
            backgroundEnabled: true,
            backgroundColor: "#CC102040"),
        CreatePreset(
            "NightCalm",
            LocalizationService.Get("DisplayModeNightCalm"),
            textColor: "#FFE6E1D8",
            outlineColor: "#AA000000",
            outlineThickness: 2.0,
            bold: false),
        CreatePreset(
            "BrightWallpaper",
            LocalizationService.Get("DisplayModeBrightWallpaper"),
            outlineColor: "#FF000000",
            outlineThickness: 5.0),
        CreatePreset(
            "PanelDisplay",
            LocalizationService.Get("DisplayModePanelDisplay"),
            outlineColor: "#D90B1118",
            backgroundEnabled: true),
        CreatePreset(
            "LiveStreaming",
            LocalizationService.Get("DisplayModeLiveStreaming"),
            outlineThickness: 4.0),
        CreatePreset(
            "SecondsClock",
            LocalizationService.Get("DisplayModeSecondsClock"),
            showSeconds: true),
        CreatePreset(
            "ClassicOutline",
            LocalizationService.Get("DisplayModeClassicOutline"),
            textColor: "#FFEFEFEF",
            outlineColor: "#FF000000",
            outlineThickness: 4.0)
    ];

    public static DisplayModePreset Get(string displayMode)
    {
        // Normalizing first matters because the lookup below compares keys ordinally, so case must
        // match exactly.
        var normalized = DisplayModeService.NormalizePreset(displayMode);
        // For example, "SecondsClock" returns the preset with seconds shown, while an unknown
        // string returns Standard.
        return All.ToDictionary(
            static preset => preset.Key,
            StringComparer.Ordinal).TryGetValue(normalized, out var preset)
            ? preset
            : StandardPreset;
    }

    /// <summary>
    /// Calling this with only a key and name yields the standard settings: date and weekday shown,
    /// weather on, bold text, outline thickness 3.0 and no background.
    /// </summary>
    private static DisplayModePreset CreatePreset(
        string key,
        string displayName,
        bool showSeconds = false,
        bool showDate = true,
        bool showDayOfWeek = true,
        bool blinkColon = false,
        bool weatherEnabled = true,
        bool bold = true,
        string textColor = DefaultTextColor,
        string outlineColor = DefaultOutlineColor,
        double outlineThickness = DefaultOutlineThickness,
        bool backgroundEnabled = false,
        string backgroundColor = DefaultBackgroundColor)
    {
        return new DisplayModePreset(
            key,
            displayName,
            showSeconds,
            showDate,
            showDayOfWeek,
            blinkColon,
            weatherEnabled,
            bold,
            textColor,
            outlineColor,
            outlineThickness,
            backgroundEnabled,
            backgroundColor);
    }
}
