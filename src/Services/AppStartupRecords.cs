/*
 * Holds the objects wired up at startup and runs the startup weather sequence. The cached forecast
 * is shown first, and progress is reported through an optional milestone callback. Only when the
 * controller asks for a refresh does it wait for the WPF dispatcher to go idle before refreshing.
 */
using System;
using System.Threading.Tasks;

namespace TvWeatherClock.Services;

internal sealed record AppStartupMainContext(
    ClockService ClockService,
    AppWeatherController WeatherController,
    ViewModels.MainClockViewModel MainViewModel,
    MainClockWindow MainWindow);

internal sealed record AppStartupRuntime(
    AppShutdownController ShutdownController,
    AppWeatherController WeatherController,
    Action<string>? MarkStartupMilestone = null)
{
    public async Task StartWeatherOnStartupAsync()
    {
        MarkStartupMilestone?.Invoke("weather-cache-load-started");
        var cachedForecast = await WeatherController.ShowCachedWeatherAsync();
        MarkStartupMilestone?.Invoke(cachedForecast is null ? "weather-cache-missing" : "weather-cache-shown");
        if (WeatherController.ShouldRefreshOnStartup(cachedForecast))
        {
            // Yielding at ApplicationIdle priority lets pending dispatcher work of higher priority
            // run first, so the cached forecast can render before the refresh starts.
            await YieldUntilStartupUiIsIdleAsync();
            MarkStartupMilestone?.Invoke("weather-refresh-started");
            await WeatherController.RefreshAsync(false);
            MarkStartupMilestone?.Invoke("weather-refresh-finished");
        }
    }

    private static async Task YieldUntilStartupUiIsIdleAsync()
    {
        await System.Windows.Threading.Dispatcher.Yield(System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }
}
