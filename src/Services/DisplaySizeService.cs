namespace TvWeatherClock.Services;

/// <summary>
/// Size levels −4…4 (SizeSmaller4…SizeLarger4) step the display scale by an eighth, 0.5…1.5.
/// </summary>
public static class DisplaySizeService
{
    private const int MinLevel = -4;
    private const int MaxLevel = 4;
    private const double ScaleStep = 0.125;

    public static int ClampLevel(int level) => Math.Clamp(level, MinLevel, MaxLevel);

    public static double GetScale(int level) => 1.0 + ClampLevel(level) * ScaleStep;
}
