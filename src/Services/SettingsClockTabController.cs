using TvWeatherClock.Models;
using TvWeatherClock.SettingsTabs;

namespace TvWeatherClock.Services;

/// <summary>
/// Binds the clock tab's four check boxes to ClockDisplaySettings.
/// </summary>
public sealed class SettingsClockTabController
{
    private readonly SettingsClockTab _tab;

    public SettingsClockTabController(SettingsClockTab tab)
    {
        _tab = tab;
    }

    /// <summary>
    /// Only these four flags are handled; the other clock settings stay untouched.
    /// </summary>
    public void Load(ClockDisplaySettings clock)
    {
        _tab.ShowSecondsCheck.IsChecked = clock.ShowSeconds;
        _tab.ShowDateCheck.IsChecked = clock.ShowDate;
        _tab.ShowDayCheck.IsChecked = clock.ShowDayOfWeek;
        _tab.BlinkColonCheck.IsChecked = clock.BlinkColon;
    }

    public void Save(ClockDisplaySettings clock)
    {
        // IsChecked is bool?, so the indeterminate state saves as false.
        clock.ShowSeconds = _tab.ShowSecondsCheck.IsChecked == true;
        clock.ShowDate = _tab.ShowDateCheck.IsChecked == true;
        clock.ShowDayOfWeek = _tab.ShowDayCheck.IsChecked == true;
        clock.BlinkColon = _tab.BlinkColonCheck.IsChecked == true;
    }

    /// <summary>
    /// Changes only the check boxes. The settings change when Save runs.
    /// </summary>
    public void ApplyPreset(DisplayModePreset preset)
    {
        _tab.ShowSecondsCheck.IsChecked = preset.ShowSeconds;
        _tab.ShowDateCheck.IsChecked = preset.ShowDate;
        _tab.ShowDayCheck.IsChecked = preset.ShowDayOfWeek;
        _tab.BlinkColonCheck.IsChecked = preset.BlinkColon;
    }
}
