using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.ViewModels;

/// <summary>
/// Turns forecasts into the texts of the main window. A forecast without Current carries only a
/// warning (a refused manual refresh, an unresolved location, a failed fetch with no cache): the
/// last forecast with data stays on screen and the warning line shows the message.
/// AppWeatherController owns the refresh timer.
/// </summary>
public sealed class WeatherViewModel : ViewModelBase
{
    private const string PartSeparator = "  ";
    private const string TickerSeparator = "  /  ";
    private const string SourceName = "Open-Meteo";
    private static readonly string[] DayKeys = ["DayToday", "DayTomorrow", "DayAfterTomorrow"];

    private readonly WeatherService _weatherService;
    private readonly AppSettings _settings;
    private WeatherForecast? _shown;
    private string? _warning;

    public WeatherViewModel(WeatherService weatherService, AppSettings settings)
    {
        _weatherService = weatherService;
        _settings = settings;
        BuildTexts();
    }

    public bool Enabled => _settings.Weather.Enabled;
    public string LocationText { get; private set; } = "";
    public string ConditionText { get; private set; } = "";
    public string Icon { get; private set; } = "";
    public string TemperatureText { get; private set; } = "";
    public string DetailText { get; private set; } = "";
    public IReadOnlyList<DailyRow> DailyRows { get; private set; } = [];
    public string TickerText { get; private set; } = "";
    public string WarningText { get; private set; } = "";
    public int TickerResetKey { get; private set; }

    public async Task RefreshAsync(bool manual)
    {
        // Nothing is fetched, by the timer or by hand, while the weather is not shown.
        if (!_settings.Weather.Enabled)
        {
            return;
        }

        Show(await _weatherService.UpdateAsync(_settings, manual, CancellationToken.None));
    }

    /// <summary>
    /// Returns null when there is no cache or it holds no current weather, so that startup fetches.
    /// </summary>
    public async Task<WeatherForecast?> ShowCachedForecastAsync(WeatherCacheService cacheService, CancellationToken cancellationToken)
    {
        var forecast = await cacheService.LoadLatestForecastAsync(cancellationToken);
        if (forecast?.Current is null)
        {
            return null;
        }

        Show(forecast);
        return forecast;
    }

    public void RefreshLocalizedTexts()
    {
        BuildTexts();
    }

    public void ResetTickerFromBeginning()
    {
        TickerResetKey++;
        OnPropertyChanged(nameof(TickerResetKey));
    }

    private void Show(WeatherForecast forecast)
    {
        if (forecast.Current is not null)
        {
            _shown = forecast;
        }

        _warning = forecast.WarningMessage;
        BuildTexts();
    }

    private void BuildTexts()
    {
        var location = _shown?.Location ?? _settings.Weather.Location;
        // The unresolved current-location entry may have been named before the language applied.
        LocationText = location is { IsCurrentLocation: true, LastResolvedAt: null }
            ? LocalizationService.Get("CurrentLocationAuto")
            : location.DisplayName;
        WarningText = _warning ?? "";
        if (_shown?.Current is not { } current)
        {
            // Before any data: loading, or the short failure text once a warning came instead.
            ConditionText = LocalizationService.Get(_warning is null ? "WeatherLoading" : "WeatherFetchFailed");
            Icon = TemperatureText = DetailText = "";
            DailyRows = [];
            TickerText = ConditionText;
        }
        else
        {
            (ConditionText, _, Icon) = WeatherCodeService.FromOpenMeteo(current.WeatherCode);
            TemperatureText = FormatTemperature(current.Temperature);
            DailyRows = CreateDailyRows(_shown.Daily);
            var conditions = FormatCurrentDetails(current);
            var updated = FormatLastUpdated(_shown);
            var source = LocalizationService.Get("WeatherSourceLabel") + ": " + SourceName;
            DetailText = conditions + "\n" + updated + PartSeparator + source;
            TickerText = string.Join(
                TickerSeparator,
                new[] { $"{LocationText} {ConditionText} {TemperatureText}", conditions }
                    .Concat(DailyRows.Select(row => $"{row.DayText} {row.ConditionText} {row.TemperatureText} {row.PrecipitationText}"))
                    .Append(updated)
                    .Append(source));
        }

        OnPropertyChanged(string.Empty);
    }

    private static string FormatCurrentDetails(CurrentWeather current)
    {
        var parts = new List<string>();
        if (current.Humidity is double humidity)
        {
            parts.Add(LocalizationService.Get("WeatherHumidity") + FormatNumber(humidity, 0) + "%");
        }

        if (current.WindSpeed is double wind)
        {
            parts.Add(LocalizationService.Get("WeatherWind") + FormatNumber(LocalizationService.ConvertWindSpeed(wind), 1) + " " + LocalizationService.GetWindSpeedUnit());
        }

        if (current.Precipitation is double precipitation)
        {
            parts.Add(LocalizationService.Get("WeatherPrecipitation") + FormatNumber(precipitation, 1) + " mm");
        }

        return string.Join(PartSeparator, parts);
    }

    /// <summary>
    /// The time alone for today, with the month and day for an older forecast (a cache).
    /// </summary>
    private static string FormatLastUpdated(WeatherForecast forecast)
    {
        var fetchedAt = forecast.FetchedAt.ToLocalTime();
        var format = fetchedAt.Date == DateTime.Today ? "HH:mm" : LocalizationService.Culture.DateTimeFormat.MonthDayPattern + " HH:mm";
        var suffix = forecast.IsCache ? LocalizationService.Get("WeatherCachedSuffix") : "";
        return LocalizationService.Get("WeatherLastUpdated") + " " + fetchedAt.ToString(format, LocalizationService.Culture) + suffix;
    }

    /// <summary>
    /// Rows are labelled by their date, so a cache from yesterday starts at its second day.
    /// </summary>
    private static IReadOnlyList<DailyRow> CreateDailyRows(IEnumerable<DailyWeather> daily)
    {
        var today = DateOnly.FromDateTime(DateTime.Today).DayNumber;
        return daily
            .Where(day => day.Date.DayNumber - today is >= 0 and < 3)
            .Select(day =>
            {
                var (condition, _, icon) = WeatherCodeService.FromOpenMeteo(day.WeatherCode);
                return new DailyRow(
                    LocalizationService.Get(DayKeys[day.Date.DayNumber - today]),
                    icon,
                    condition,
                    LocalizationService.Get("WeatherHigh") + FormatTemperature(day.TemperatureMax) + " "
                        + LocalizationService.Get("WeatherLow") + FormatTemperature(day.TemperatureMin),
                    LocalizationService.Get("WeatherPrecipitation") + FormatNumber(day.PrecipitationProbability, 0) + "%");
            })
            .ToList();
    }

    private static string FormatTemperature(double? celsius)
    {
        return FormatNumber(celsius is double value ? LocalizationService.ConvertTemperature(value) : null, 0)
            + LocalizationService.GetTemperatureUnit();
    }

    /// <summary>
    /// Rounds half away from zero and shows "--" for a missing value; adding 0.0 turns a rounded
    /// -0 into 0, so -0.3 reads "0", not "-0".
    /// </summary>
    private static string FormatNumber(double? value, int decimals)
    {
        return value is double number
            ? (Math.Round(number, decimals, MidpointRounding.AwayFromZero) + 0.0).ToString("F" + decimals, LocalizationService.Culture)
            : "--";
    }

    public sealed record DailyRow(string DayText, string Icon, string ConditionText, string TemperatureText, string PrecipitationText);
}
