/*
 * Immutable settings for one clock display mode, compared by value as a record.
 */
namespace TvWeatherClock.Services;

/// <summary>
/// 時計表示モードのプリセット。
/// モードごとの秒・日付・曜日・色・枠線・背景の設定を保持する。
/// </summary>
public sealed record DisplayModePreset(
    string Key,
    string DisplayName,
    bool ShowSeconds,
    bool ShowDate,
    bool ShowDayOfWeek,
    bool BlinkColon,
    bool WeatherEnabled,
    bool Bold,
    string TextColor,
    string OutlineColor,
    double OutlineThickness,
    bool BackgroundEnabled,
    string BackgroundColor)
{
    /// <summary>
    /// Lets list controls show the preset's display name.
    /// </summary>
    public override string ToString() => DisplayName;
}
