/*
 * Immutable value holding seven per-section doubles, compared field by field for equality.
 */
namespace TvWeatherClock.Services;

public readonly record struct OutlineThicknessLayout(
    double Time,
    double Date,
    double Location,
    double Weather,
    double Detail,
    double Daily,
    double Ticker);
