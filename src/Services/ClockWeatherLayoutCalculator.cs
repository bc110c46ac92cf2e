/*
 * Produces the pixel sizes for the clock and weather columns: Calculate picks one of two fixed
 * base layouts by whether seconds are shown, and Scale multiplies every dimension by the same
 * clamped factor.
 */
namespace TvWeatherClock.Services;

public readonly record struct ClockWeatherLayout(
    double ClockColumnWidth,
    double ClockWeatherGapWidth,
    double TimeTextWidth,
    double WeatherTextColumnWidth,
    double WeatherTextIconGapWidth,
    double WeatherIconColumnWidth,
    double WeatherIconWidth,
    double WeatherIconHeight);

public static class ClockWeatherLayoutCalculator
{
    public static ClockWeatherLayout Calculate(bool showSeconds, double scale = 1.0)
    {
        // Keeps the factor within 0.5 to 2.0, so a requested 3.0 becomes 2.0 and the 328 clock
        // width scales to 656.
        scale = Math.Clamp(scale, 0.5, 2.0);
        return showSeconds
            ? Scale(new ClockWeatherLayout(328, 0, 328, 110, 8, 112, 104, 82), scale)
            : Scale(new ClockWeatherLayout(203, 0, 203, 110, 8, 112, 104, 82), scale);
    }

    private static ClockWeatherLayout Scale(ClockWeatherLayout layout, double scale) => new(
        layout.ClockColumnWidth * scale,
        layout.ClockWeatherGapWidth * scale,
        layout.TimeTextWidth * scale,
        layout.WeatherTextColumnWidth * scale,
        layout.WeatherTextIconGapWidth * scale,
        layout.WeatherIconColumnWidth * scale,
        layout.WeatherIconWidth * scale,
        layout.WeatherIconHeight * scale);
}
