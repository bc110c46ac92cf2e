/*
 * Raises a Tick event with the current time and reschedules its DispatcherTimer after each tick.
 * The next tick falls on the boundary the display needs: every 100 ms while the colon blinks or
 * when there are no settings, otherwise the next whole second or minute. Start begins the loop,
 * Stop ends it, and RefreshNow raises an immediate Tick at any time.
 */
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class ClockService
{
    private static readonly TimeSpan FastBlinkInterval = TimeSpan.FromMilliseconds(100);
    /// <summary>
    /// Lower bound on any boundary delay, so a tick just before a boundary never schedules a
    /// near-zero timer.
    /// </summary>
    private static readonly TimeSpan MinimumInterval = TimeSpan.FromMilliseconds(100);

    private readonly ClockDisplaySettings? _settings;
    private readonly System.Windows.Threading.DispatcherTimer _timer = new();
    /// <summary>
    /// While false, ticks can still be raised through RefreshNow but no new timer is scheduled.
    /// </summary>
    private bool _isRunning;

    public ClockService(ClockDisplaySettings? settings = null)
    {
        _settings = settings;
        _timer.Tick += OnTimerTick;
    }

    public event EventHandler<DateTimeOffset>? Tick;

    public void Start()
    {
        _isRunning = true;
        RaiseTickAndSchedule(DateTimeOffset.Now);
    }

    public void Stop()
    {
        _isRunning = false;
        _timer.Stop();
    }

    public void RefreshNow()
    {
        RaiseTickAndSchedule(DateTimeOffset.Now);
    }

    internal TimeSpan CurrentInterval => _timer.Interval;

    internal static TimeSpan CalculateNextInterval(ClockDisplaySettings? settings, DateTimeOffset now)
    {
        if (settings is null || settings.BlinkColon)
        {
            return FastBlinkInterval;
        }

        if (settings.ShowSeconds)
        {
            return MillisecondsUntilNextBoundary(now, TimeSpan.FromSeconds(1));
        }

        return MillisecondsUntilNextBoundary(now, TimeSpan.FromMinutes(1));
    }

    private void OnTimerTick(object? sender, EventArgs e)
    {
        RaiseTickAndSchedule(DateTimeOffset.Now);
    }

    /// <summary>
    /// The delay is measured from now, which is taken before the Tick handlers run.
    /// </summary>
    private void RaiseTickAndSchedule(DateTimeOffset now)
    {
        Tick?.Invoke(this, now);

        if (!_isRunning)
        {
            return;
        }

        _timer.Stop();
        _timer.Interval = CalculateNextInterval(_settings, now);
        _timer.Start();
    }

    /// <summary>
    /// Example with a 1-second boundary: a Unix time ending in 345 ms leaves remainder 345 and a
    /// delay of 655 ms. With a 1-minute boundary and 59,950 ms past the minute, the delay of 50 is
    /// raised to 100, so that tick lands 50 ms into the next minute.
    /// </summary>
    private static TimeSpan MillisecondsUntilNextBoundary(DateTimeOffset now, TimeSpan boundary)
    {
        var boundaryMilliseconds = Math.Max(1L, (long)boundary.TotalMilliseconds);
        var currentMilliseconds = now.ToUnixTimeMilliseconds();
        var remainder = PositiveModulo(currentMilliseconds, boundaryMilliseconds);
        var delay = boundaryMilliseconds - remainder;

        return TimeSpan.FromMilliseconds(Math.Max(MinimumInterval.TotalMilliseconds, delay));
    }

    /// <summary>
    /// Keeps the remainder in 0..divisor-1 for times before 1970: -300 mod 1000 gives 700.
    /// </summary>
    private static long PositiveModulo(long value, long divisor)
    {
        var remainder = value % divisor;
        return remainder < 0 ? remainder + divisor : remainder;
    }
}
