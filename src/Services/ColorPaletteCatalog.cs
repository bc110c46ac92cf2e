/*
 * Builds the grouped color choices for the palette: CreateGroups can put a single-color default
 * group first, then appends four fixed groups whose names and color labels come from
 * LocalizationService. Every choice carries its hex text and a brush built through
 * ColorHexService, and each call builds new lists and new brushes.
 */
using System.Windows.Media;

namespace TvWeatherClock.Services;

/// <summary>
/// A named set of choices, kept as one entry in the list that CreateGroups returns.
/// </summary>
public sealed record ColorPaletteGroup(string Name, IReadOnlyList<ColorPaletteChoice> Colors);

/// <summary>
/// Pairs a label and hex string with a ready brush for that color.
/// </summary>
public sealed record ColorPaletteChoice(string Name, string Hex, SolidColorBrush Brush)
{
    public static ColorPaletteChoice Create(string name, string hex)
    {
        // The parse result is not checked: text that does not parse leaves the color transparent,
        // and Hex keeps the text exactly as it was passed in.
        ColorHexService.TryParse(hex, out var color);
        return new(name, hex, new SolidColorBrush(color));
    }
}

public static class ColorPaletteCatalog
{
    public static IReadOnlyList<ColorPaletteGroup> CreateGroups(string? defaultColorName = null, string? defaultColorHex = null)
    {
        var groups = new List<ColorPaletteGroup>();
        // Null when no valid hex is given, and then the list holds only the four standard groups.
        var defaultChoice = CreateDefaultColorChoice(defaultColorName, defaultColorHex);
        if (defaultChoice is not null)
        {
            // The default group takes the localized default label as its name and holds only the
            // one choice.
            groups.Add(new ColorPaletteGroup(LocalizationService.Get("PaletteDefault"), new[] { defaultChoice }));
        }

        groups.AddRange(CreateStandardGroups());
        return groups;
    }

    /// <summary>
    /// Labels are looked up on every call, so each result uses whatever LocalizationService.Get
    /// returns at that moment.
    /// </summary>
    private static IReadOnlyList<ColorPaletteGroup> CreateStandardGroups() => new[]
    {
        new ColorPaletteGroup(LocalizationService.Get("PaletteWhiteGray"), new[]
        {
            ColorPaletteChoice.Create(LocalizationService.Get("ColorSubtitleWhite"), "#FFFFFFFF"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorSoftWhite"), "#FFF4F7FA"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorCoolGray"), "#FFD6DCE0"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorWarmGray"), "#FFE6E1D8"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorSilver"), "#FFC8D0D8"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorCharcoal"), "#FF20252C")
        }),
        new ColorPaletteGroup(LocalizationService.Get("PaletteSubtitle"), new[]
        {
            ColorPaletteChoice.Create(LocalizationService.Get("ColorPaleYellow"), "#FFFFF0A6"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorPaleSkyBlue"), "#FFBFE7FF"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorPalePink"), "#FFFFC0CB"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorNewsBlue"), "#FF8EC9FF"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorNarrationGreen"), "#FFB8E8C8"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorCautionOrange"), "#FFFFC66D")
        }),
        new ColorPaletteGroup(LocalizationService.Get("PaletteWeatherSky"), new[]
        {
            ColorPaletteChoice.Create(LocalizationService.Get("ColorSunny"), "#FFFFC947"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorSkyBlue"), "#FF43B7F0"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorRainBlue"), "#FF6AA7D8"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorCloudGray"), "#FFB8C3CC"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorSunset"), "#FFFF8A65"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorTemperaturePink"), "#FFD96B78")
        }),
        new ColorPaletteGroup(LocalizationService.Get("PaletteBackground"), new[]
        {
            ColorPaletteChoice.Create(LocalizationService.Get("ColorTranslucentBlack"), "#AA000000"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorMidnightNavy"), "#AA102040"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorCharcoalPanel"), "#CC1F242A"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorBlueGray"), "#AA334455"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorInkBlack"), "#DD111418"),
            ColorPaletteChoice.Create(LocalizationService.Get("ColorTransparent"), "#00000000")
        })
    };

    private static ColorPaletteChoice? CreateDefaultColorChoice(string? name, string? hex)
    {
        // Blank or invalid hex, such as "12345", gives no default choice.
        if (string.IsNullOrWhiteSpace(hex) || !ColorHexService.TryNormalize(hex, out var normalized))
        {
            return null;
        }

        // The normalized form is stored, so "ff0000" with a blank name becomes a choice named by
        // the localized default label, with hex "#FFFF0000".
        return ColorPaletteChoice.Create(
            string.IsNullOrWhiteSpace(name) ? LocalizationService.Get("PaletteDefault") : name,
            normalized);
    }
}
