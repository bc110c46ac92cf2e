/*
 * Records CPU and memory usage of the current process as CSV rows while the options enable it. The
 * static Start returns null when disabled; otherwise it writes the header, logs a baseline row and
 * starts a dispatcher timer. Each tick appends a row, and once Duration has elapsed it calls the
 * shutdown callback rather than stopping itself. Each row's CPU figures come from the processor
 * time used since the previous row. Milestones and the final stop note are written as "#" comment
 * lines, and Dispose stops the timer and is safe to call twice.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Threading;

namespace TvWeatherClock.Services;

/// <summary>
/// 計測時のみ CPU・メモリ使用量を CSV に記録する。
/// 計測時間経過後の自動終了と手動終了の両方で停止・破棄できる。
/// </summary>
public sealed class DebugPerformanceMonitor : IDisposable
{
    private readonly DebugPerformanceOptions _options;
    private readonly Action _requestShutdown;
    private readonly string _outputPath;
    /// <summary>
    /// Started at construction, so elapsed_ms and milestone times count from when the monitor was
    /// created.
    /// </summary>
    private readonly Stopwatch _elapsed = Stopwatch.StartNew();
    private readonly Process _process = Process.GetCurrentProcess();
    private readonly DispatcherTimer _timer;
    private DateTimeOffset _lastSampleAt;
    private TimeSpan _lastCpuTime;
    private int _sampleNumber;
    private bool _isDisposed;

    private DebugPerformanceMonitor(
        DebugPerformanceOptions options,
        Action requestShutdown)
    {
        _options = options;
        _requestShutdown = requestShutdown;
        _outputPath = options.ResolveOutputPath();

        _timer = new DispatcherTimer
        {
            Interval = options.SampleInterval
        };
        _timer.Tick += OnTimerTick;
    }

    public string OutputPath => _outputPath;

    public static DebugPerformanceMonitor? Start(
        DebugPerformanceOptions? options,
        Action requestShutdown)
    {
        // A null options object and one with Enabled false both yield null, so callers must handle
        // a missing monitor.
        if (options is not { Enabled: true })
        {
            return null;
        }

        var monitor = new DebugPerformanceMonitor(options, requestShutdown);
        monitor.Start();
        return monitor;
    }

    private void Start()
    {
        // GetDirectoryName returns null for a root path, so the app base directory is created
        // instead.
        Directory.CreateDirectory(Path.GetDirectoryName(_outputPath) ?? AppContext.BaseDirectory);

        // WriteAllText replaces any earlier log at the same path.
        File.WriteAllText(
            _outputPath,
            "# テレビ天気時計 Debug performance monitor" + Environment.NewLine +
            "# " + _options.Describe() + Environment.NewLine +
            "sample,timestamp,elapsed_ms,cpu_delta_ms,cpu_one_core_percent,cpu_total_percent," +
            "working_set_mb,private_memory_mb,managed_memory_mb,thread_count,handle_count" +
            Environment.NewLine);

        // Refresh is needed before reading, or the cached process values would be stale.
        _process.Refresh();
        _lastSampleAt = DateTimeOffset.Now;
        _lastCpuTime = _process.TotalProcessorTime;
        // This baseline row has a near-zero wall interval, which the 1 ms floor in WriteSample
        // keeps from dividing by zero.
        WriteSample();
        _timer.Start();
    }

    private void OnTimerTick(object? sender, EventArgs e)
    {
        WriteSample();

        // Requests shutdown on every tick past Duration until Dispose stops the timer.
        if (_elapsed.Elapsed >= _options.Duration)
        {
            _requestShutdown();
        }
    }

    private void WriteSample()
    {
        _process.Refresh();

        var now = DateTimeOffset.Now;
        var cpuNow = _process.TotalProcessorTime;
        var wallDeltaSeconds = Math.Max(0.001, (now - _lastSampleAt).TotalSeconds);
        // Clamped so the CPU delta is never negative.
        var cpuDeltaMilliseconds = Math.Max(0, (cpuNow - _lastCpuTime).TotalMilliseconds);
        // Example: 200 ms of CPU over 1 s gives 20% of one core; with 4 processors the total is
        // 5%.
        var cpuOneCorePercent = cpuDeltaMilliseconds / (wallDeltaSeconds * 1000) * 100;
        var cpuTotalPercent = cpuOneCorePercent / Math.Max(1, Environment.ProcessorCount);
        var managedMemory = GC.GetTotalMemory(forceFullCollection: false);

        var line = string.Join(
            ",",
            _sampleNumber.ToString(System.Globalization.CultureInfo.InvariantCulture),
            now.ToString("O", System.Globalization.CultureInfo.InvariantCulture),
            _elapsed.Elapsed.TotalMilliseconds.ToString("0", System.Globalization.CultureInfo.InvariantCulture),
            cpuDeltaMilliseconds.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
            cpuOneCorePercent.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
            cpuTotalPercent.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
            ToMegabytes(_process.WorkingSet64),
            ToMegabytes(_process.PrivateMemorySize64),
            ToMegabytes(managedMemory),
            _process.Threads.Count.ToString(System.Globalization.CultureInfo.InvariantCulture),
            _process.HandleCount.ToString(System.Globalization.CultureInfo.InvariantCulture));

        // The previous-sample values are updated only after the row is written, so a failed append
        // leaves the next delta measured from the older sample.
        File.AppendAllText(_outputPath, line + Environment.NewLine);
        _sampleNumber++;
        _lastSampleAt = now;
        _lastCpuTime = cpuNow;
    }

    private void WriteComment(string message)
    {
        try
        {
            // Errors are swallowed so that Dispose completes even if the log is unwritable.
            File.AppendAllText(_outputPath, "# " + message + Environment.NewLine);
        }
        catch
        {
            // 計測ログに失敗してもアプリの処理は止めない。
        }
    }

    private static string ToMegabytes(long bytes)
    {
        // Example: 1,572,864 bytes becomes "1.5", using invariant culture so the decimal point
        // never clashes with the comma separator.
        return (bytes / 1024d / 1024d).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 起動から終了までの任意の時点を CSV に印として残す。
    /// </summary>
    public void MarkMilestone(string name)
    {
        if (_isDisposed)
        {
            return;
        }

        try
        {
            // Commas would split the name into extra CSV fields, and newlines would break the row.
            var safeName = name.Replace(',', '_').Replace(Environment.NewLine, " ", StringComparison.Ordinal);
            File.AppendAllText(
                _outputPath,
                string.Join(
                    ",",
                    "# milestone",
                    safeName,
                    _elapsed.Elapsed.TotalMilliseconds.ToString("0", System.Globalization.CultureInfo.InvariantCulture),
                    DateTimeOffset.Now.ToString("O", System.Globalization.CultureInfo.InvariantCulture)) +
                Environment.NewLine);
        }
        catch
        {
            // 印の記録に失敗しても計測本体は継続する。
        }
    }

    public void Dispose()
    {
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;
        _timer.Stop();
        // Unhooking the handler releases the monitor from the dispatcher timer.
        _timer.Tick -= OnTimerTick;
        WriteComment("monitor stopped");
        _process.Dispose();
    }
}
