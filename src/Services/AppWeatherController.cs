/*
 * Owns the weather view model and a timer that refreshes it periodically, and keeps refresh
 * failures away from callers. The timer interval and the startup staleness check both clamp the
 * configured update interval to 15–60 minutes. RefreshAsync and ShowCachedWeatherAsync catch every
 * exception, so timer ticks and UI handlers can start them without awaiting.
 */
using System.Windows.Threading;
using TvWeatherClock.Models;
using TvWeatherClock.ViewModels;

namespace TvWeatherClock.Services;

public sealed class AppWeatherController : IDisposable
{
    private readonly AppSettings _settings;
    private readonly LogService _log;
    private readonly WeatherCacheService _cacheService;
    private readonly DispatcherTimer _timer;

    public AppWeatherController(
        WeatherService weatherService,
        WeatherCacheService cacheService,
        AppSettings settings,
        LogService log)
    {
        _settings = settings;
        _log = log;
        _cacheService = cacheService;
        ViewModel = new WeatherViewModel(weatherService, settings);
        _timer = new DispatcherTimer();
        _timer.Tick += OnTimerTick;
        LocalizationService.LanguageChanged += OnLanguageChanged;
    }

    public WeatherViewModel ViewModel { get; }

    public void RestartTimer()
    {
        _timer.Stop();
        // Example: a setting of 5 becomes 15 minutes, 90 becomes 60, 30 stays 30. Stopping first
        // makes the new interval count from now.
        _timer.Interval = TimeSpan.FromMinutes(Math.Clamp(_settings.Weather.UpdateIntervalMinutes, 15, 60));
        _timer.Start();
    }

    public async Task RefreshAsync(bool manual)
    {
        try
        {
            // Cancellation is ignored silently; any other failure is logged so the clock keeps
            // running.
            await ViewModel.RefreshAsync(manual);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _log.Error("Weather refresh failed without stopping clock.", ex);
        }
    }

    public async Task<WeatherForecast?> ShowCachedWeatherAsync()
    {
        try
        {
            // Returns the forecast shown from cache, or null when nothing could be shown; the load
            // is never cancelled.
            return await ViewModel.ShowCachedForecastAsync(_cacheService, CancellationToken.None);
        }
        catch (OperationCanceledException)
        {
            return null;
        }
        catch (Exception ex)
        {
            _log.Warn($"Weather cache could not be displayed on startup. reason={ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Weather disabled never refreshes; a missing cached forecast always does. Otherwise, with a
    /// 30-minute setting, a forecast fetched 40 minutes ago is stale and returns true, while one
    /// fetched 10 minutes ago returns false.
    /// </summary>
    public bool ShouldRefreshOnStartup(WeatherForecast? cachedForecast)
    {
        if (!_settings.Weather.Enabled)
        {
            return false;
        }

        if (cachedForecast is null)
        {
            return true;
        }

        var interval = TimeSpan.FromMinutes(Math.Clamp(_settings.Weather.UpdateIntervalMinutes, 15, 60));
        return DateTimeOffset.Now - cachedForecast.FetchedAt >= interval;
    }

    public void RefreshLocalizedTexts()
    {
        ViewModel.RefreshLocalizedTexts();
    }

    public void ResetTickerFromBeginning()
    {
        ViewModel.ResetTickerFromBeginning();
    }

    /// <summary>
    /// Removes the static LanguageChanged subscription and stops the timer so it triggers no
    /// further refreshes.
    /// </summary>
    public void Dispose()
    {
        LocalizationService.LanguageChanged -= OnLanguageChanged;
        _timer.Tick -= OnTimerTick;
        _timer.Stop();
    }

    private void OnTimerTick(object? sender, EventArgs e)
    {
        _ = RefreshAsync(manual: false);
    }

    private void OnLanguageChanged(object? sender, EventArgs e)
    {
        RefreshLocalizedTexts();
    }
}
