/*
 * Drives WeatherViewModel through a real FallbackWeatherProvider and WeatherService over a
 * FakeHttpHandler, and checks the texts it builds: location, condition, icon, temperature,
 * details, daily rows, ticker and warning. Rounding, labels and units follow the active language,
 * and a warning-only result leaves the earlier weather on screen. Each test sets its language
 * explicitly because that state is static and shared.
 */
using System.Net;
using System.Net.Http;
using TvWeatherClock.Models;
using TvWeatherClock.Services;
using TvWeatherClock.ViewModels;

namespace TvWeatherClock.Tests;

public sealed class WeatherViewModelTests
{
    /// <summary>
    /// Daily dates are built from the local date so the rows get the today, tomorrow and day-after
    /// labels.
    /// </summary>
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// In this $$ raw string, doubled braces are interpolation holes and single braces are literal
    /// JSON.
    /// </summary>
    private static readonly string ForecastJson = $$"""
        {"current":{"temperature_2m":20.5,"relative_humidity_2m":45,"weather_code":1,"wind_speed_10m":3.24,"precipitation":0.0},
         "daily":{"time":["{{Today:yyyy-MM-dd}}","{{Today.AddDays(1):yyyy-MM-dd}}","{{Today.AddDays(2):yyyy-MM-dd}}"],
                  "weather_code":[1,3,63],"temperature_2m_max":[22.4,18.0,15.5],"temperature_2m_min":[12.0,-0.4,9.0],
                  "precipitation_probability_max":[10,40,80]} }
        """;

    [Fact]
    public async Task RefreshBuildsTheTextsFromTheForecast()
    {
        LocalizationService.Apply(LocalizationService.Japanese);
        var viewModel = CreateViewModel(new FakeHttpHandler(ForecastJson), useCache: false);

        await viewModel.RefreshAsync(manual: false);

        Assert.Equal("東京", viewModel.LocationText);
        Assert.Equal("晴れ", viewModel.ConditionText);
        Assert.Equal("☀", viewModel.Icon);
        // 20.5 shows as 21; the daily rows below round 22.4 to 22, 15.5 to 16 and -0.4 to 0 with
        // no minus sign.
        Assert.Equal("21℃", viewModel.TemperatureText);
        // Japanese labels sit directly against their values, and wind of 3.24 m/s is shown to one
        // decimal as 3.2.
        Assert.StartsWith("湿度45%  風速3.2 m/s  降水0.0 mm\n最終更新 ", viewModel.DetailText);
        Assert.Equal(
            ["今日 晴れ 最高22℃ 最低12℃ 降水10%", "明日 曇り 最高18℃ 最低0℃ 降水40%", "明後日 雨 最高16℃ 最低9℃ 降水80%"],
            viewModel.DailyRows.Select(row => $"{row.DayText} {row.ConditionText} {row.TemperatureText} {row.PrecipitationText}").ToArray());
        // The ticker joins location, condition and temperature, then the details after a slash.
        Assert.StartsWith("東京 晴れ 21℃  /  湿度45%", viewModel.TickerText);
        Assert.Equal("", viewModel.WarningText);

        // Latin-script labels other than English are also kept apart from their values.
        LocalizationService.Apply(LocalizationService.French);
        // Re-formats the forecast already held, with nothing awaited; French turns 3.24 m/s into
        // 3.24 × 3.6 = 11.664, shown as 11,7 km/h with a comma decimal.
        viewModel.RefreshLocalizedTexts();
        Assert.StartsWith("Humidité 45%  Vent 11,7 km/h  Précip. 0,0 mm", viewModel.DetailText);
        Assert.Equal("Max. 22°C Min. 12°C", viewModel.DailyRows[0].TemperatureText);
    }

    [Fact]
    public async Task FailedRefreshShowsTheCacheWithItsSuffixAndWarning()
    {
        LocalizationService.Apply(LocalizationService.Japanese);
        var cache = new WeatherCacheService(new LogService());
        // A forecast saved through a separate WeatherCacheService is read back by the view model's
        // own cache instance, so the two share storage.
        await cache.SaveForecastAsync(new WeatherForecast
        {
            Location = new WeatherLocation { DisplayName = "東京" },
            FetchedAt = DateTimeOffset.Now,
            Current = new CurrentWeather { WeatherCode = 3, Temperature = 10 }
        }, CancellationToken.None);
        var viewModel = CreateViewModel(new FakeHttpHandler(ForecastJson) { Status = HttpStatusCode.ServiceUnavailable }, useCache: true);

        await viewModel.RefreshAsync(manual: false);

        // With the server returning 503, the cached weather code 3 is shown and the detail text
        // carries the saved suffix.
        Assert.Equal("曇り", viewModel.ConditionText);
        Assert.Contains("（保存済み）", viewModel.DetailText);
        Assert.Equal(LocalizationService.Get("WeatherUsingCache"), viewModel.WarningText);
    }

    [Fact]
    public async Task WarningOnlyForecastKeepsTheShownWeather()
    {
        LocalizationService.Apply(LocalizationService.Japanese);
        var viewModel = CreateViewModel(new FakeHttpHandler(ForecastJson), useCache: false);
        await viewModel.RefreshAsync(manual: true);

        // A second manual refresh within 60 seconds is refused with a warning and no data.
        await viewModel.RefreshAsync(manual: true);

        // The refused refresh brings no data, so the values from the first refresh stay and only
        // the warning changes.
        Assert.Equal("晴れ", viewModel.ConditionText);
        Assert.Equal("21℃", viewModel.TemperatureText);
        Assert.Equal(LocalizationService.Get("WeatherManualUpdateTooSoon"), viewModel.WarningText);
    }

    [Fact]
    public void UnresolvedCurrentLocationIsNamedInTheActiveLanguage()
    {
        // Default settings are built before the saved language is applied.
        LocalizationService.Apply(LocalizationService.English);
        var settings = new AppSettings();
        LocalizationService.Apply(LocalizationService.Japanese);

        var viewModel = CreateViewModel(new FakeHttpHandler(ForecastJson), useCache: false, settings);

        // The name follows the language active when the view model is built, not the one active
        // when the settings were created.
        Assert.Equal("現在地を自動取得", viewModel.LocationText);
    }

    private static WeatherViewModel CreateViewModel(HttpMessageHandler handler, bool useCache, AppSettings? settings = null)
    {
        var log = new LogService();
        var provider = new FallbackWeatherProvider(
            new OpenMeteoWeatherProvider(new HttpClient(handler), timeoutSeconds: 10),
            new WeatherCacheService(log),
            log);
        if (settings is null)
        {
            settings = new AppSettings();
            settings.Weather.Location = new WeatherLocation { DisplayName = "東京", Latitude = 35.69, Longitude = 139.69 };
        }

        // UseCache is also set on settings passed in, so every caller decides whether a failed
        // fetch may fall back to the cache.
        settings.Weather.UseCache = useCache;
        var service = new WeatherService(provider, new CurrentLocationService(log), new SettingsService(log, saveEnabled: false));
        return new WeatherViewModel(service, settings);
    }
}
