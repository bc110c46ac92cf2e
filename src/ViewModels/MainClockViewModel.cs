/*
 * Pairs a clock view model and a weather view model with a shared settings object, and exposes
 * display-mode flags derived from its DisplayMode string. Mode changes go through SetDisplayMode
 * so bound views hear about them.
 */
using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.ViewModels;

/// <summary>
/// Owns one ClockViewModel and one WeatherViewModel.
/// </summary>
public sealed class MainClockViewModel : ViewModelBase
{
    private readonly AppSettings _settings;

    public MainClockViewModel(AppSettings settings, ClockViewModel clock, WeatherViewModel weather)
    {
        _settings = settings;
        Clock = clock;
        Weather = weather;
    }

    public ClockViewModel Clock { get; }
    public WeatherViewModel Weather { get; }

    public ClockDisplaySettings ClockSettings => _settings.Clock;
    public AppSettings Settings => _settings;

    /// <summary>
    /// These flags are recomputed on each read, so bindings update only when PropertyChanged names
    /// them.
    /// </summary>
    public bool IsClockOnly => DisplayModeService.IsClockOnly(_settings.DisplayMode);
    public bool IsDetailed => DisplayModeService.IsDetailed(_settings.DisplayMode);
    public bool IsDetailTicker => DisplayModeService.IsDetailTicker(_settings.DisplayMode);

    public void SetDisplayMode(string mode)
    {
        _settings.DisplayMode = mode;
        // All three flags are notified, because one mode change can flip any of them.
        OnPropertyChanged(nameof(IsClockOnly));
        OnPropertyChanged(nameof(IsDetailed));
        OnPropertyChanged(nameof(IsDetailTicker));
    }

    public void RefreshAppearance()
    {
        // Prompts bindings to re-read the clock settings after they change in place.
        OnPropertyChanged(nameof(ClockSettings));
    }
}
