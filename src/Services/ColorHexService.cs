/*
 * Converts between hex color text and WPF Color values; TryNormalize is the one validation step,
 * and TryParse, and through it WithAlpha, build on it.
 */
using System.Globalization;
using System.Windows.Media;

namespace TvWeatherClock.Services;

public static class ColorHexService
{
    public static bool TryNormalize(string input, out string normalized)
    {
        normalized = "";
        // Input must not be null; surrounding whitespace and one leading '#' are dropped.
        var value = input.Trim();
        if (value.StartsWith('#'))
        {
            value = value[1..];
        }

        if (value.Length == 6)
        {
            // A six-digit RGB value gets an opaque alpha, so "#a1b2c3" becomes "#FFA1B2C3".
            value = "FF" + value;
        }

        if (value.Length != 8 || value.Any(character => !Uri.IsHexDigit(character)))
        {
            return false;
        }

        normalized = "#" + value.ToUpperInvariant();
        return true;
    }

    public static bool TryParse(string input, out Color color)
    {
        color = Colors.Transparent;
        if (!TryNormalize(input, out var normalized))
        {
            return false;
        }

        // Normalized text is always '#' plus AARRGGBB, so each two-character slice from offset 1
        // is one channel.
        color = Color.FromArgb(
            byte.Parse(normalized.Substring(1, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
            byte.Parse(normalized.Substring(3, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
            byte.Parse(normalized.Substring(5, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture),
            byte.Parse(normalized.Substring(7, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        return true;
    }

    public static string ToHex(Color color)
        => $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";

    /// <summary>
    /// Input that does not parse is returned unchanged instead of failing.
    /// </summary>
    public static string WithAlpha(string input, byte alpha)
        => TryParse(input, out var color) ? ToHex(Color.FromArgb(alpha, color.R, color.G, color.B)) : input;
}
