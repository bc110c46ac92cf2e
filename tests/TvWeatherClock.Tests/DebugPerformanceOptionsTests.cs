/*
 * Checks that DebugPerformanceOptions.Parse returns null unless a performance switch is present,
 * and that parsed options applied to fresh AppSettings set display, weather and window values
 * while out-of-range numbers are clamped.
 */
using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class DebugPerformanceOptionsTests
{
    [Fact]
    public void WithoutPerformanceSwitchParseGivesNull()
    {
        Assert.Null(DebugPerformanceOptions.Parse(["--other"]));
    }

    [Fact]
    public void SwitchesOverrideTheProfileAndAreClamped()
    {
        // The switches mix upper and lower case, use an unreadable boolean for topmost, pass the
        // frame rate as a separate argument and give an unparsable duration.
        var options = DebugPerformanceOptions.Parse(
        [
            "--perf-profile=MINIMAL", "--perf-weather=on", "--perf-topmost=maybe", "--perf-display-mode=detailticker",
            "--perf-sample-ms=50", "--perf-ticker-fps", "500", "--perf-duration=x"
        ])!;
        var settings = new AppSettings();

        options.ApplyTo(settings);

        Assert.Equal(("DetailTicker", true, false, false), (settings.DisplayMode, settings.Weather.Enabled, settings.Window.TopMost, settings.Clock.ShowSeconds));
        // The 50 ms sample interval is expected to come back as 100 ms, 500 fps as 120, and the
        // unparsable duration as 15 seconds.
        Assert.Equal((TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(15), 120), (options.SampleInterval, options.Duration, options.TickerFrameRate));
    }
}
