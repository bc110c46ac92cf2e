namespace TvWeatherClock.Services;

/// <summary>
/// The time gets the set thickness at the display scale; the smaller summary texts and the
/// smallest detail, daily and ticker texts get thinner strokes so they stay legible. Off gives 0.
/// </summary>
public static class OutlineThicknessCalculator
{
    private const double SummaryFactor = 0.75;
    private const double DetailFactor = 0.6;

    public static OutlineThicknessLayout Calculate(bool enabled, double thickness, double scale)
    {
        var time = enabled ? thickness * scale : 0;
        var summary = time * SummaryFactor;
        var detail = time * DetailFactor;
        return new OutlineThicknessLayout(time, summary, summary, summary, detail, detail, detail);
    }
}
