using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.ViewModels;

/// <summary>
/// Builds the time and date text on each ClockService tick. The time is 24-hour; the date and
/// weekday follow LocalizationService.Culture.
/// </summary>
public sealed class ClockViewModel : ViewModelBase
{
    /// <summary>
    /// A punctuation space, about as wide as a colon, so the digits stay put while the colon blinks.
    /// </summary>
    private const string BlinkedColon = "\u2008";

    private readonly ClockDisplaySettings _settings;

    public ClockViewModel(ClockService clockService, ClockDisplaySettings settings)
    {
        _settings = settings;
        clockService.Tick += (_, now) => Update(now);
    }

    public string TimeText { get; private set; } = "";
    public string DateText { get; private set; } = "";

    private void Update(DateTimeOffset now)
    {
        // A blinking colon is shown in the first half of each second; ClockService ticks every
        // 100 ms while blinking is on.
        var colon = _settings.BlinkColon && now.Millisecond >= 500 ? BlinkedColon : ":";
        var time = now.ToString("HH") + colon + now.ToString("mm");
        if (_settings.ShowSeconds)
        {
            time += colon + now.ToString("ss");
        }

        var format = LocalizationService.Culture.DateTimeFormat;
        var date = now.ToString(format.MonthDayPattern, LocalizationService.Culture);
        var dateText = (_settings.ShowDate, _settings.ShowDayOfWeek) switch
        {
            (true, true) => $"{date} ({format.GetAbbreviatedDayName(now.DayOfWeek)})",
            (true, false) => date,
            (false, true) => format.GetDayName(now.DayOfWeek),
            _ => ""
        };

        // Raised only on a real change, so the 100 ms blink ticks do not redraw unchanged text.
        if (time != TimeText)
        {
            TimeText = time;
            OnPropertyChanged(nameof(TimeText));
        }

        if (dateText != DateText)
        {
            DateText = dateText;
            OnPropertyChanged(nameof(DateText));
        }
    }
}
