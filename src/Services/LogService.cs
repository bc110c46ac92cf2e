using System.IO;

namespace TvWeatherClock.Services;

/// <summary>
/// Appends lines to one log file a day under AppPaths.Logs. Logging never throws: a line that
/// cannot be written is dropped.
/// </summary>
public sealed class LogService
{
    private readonly object _gate = new();

    public void Info(string message) => Write("INFO", message);

    public void Warn(string message) => Write("WARN", message);

    public void Error(string message, Exception? exception)
        => Write("ERROR", exception is null ? message : $"{message}{Environment.NewLine}{exception}");

    private void Write(string level, string message)
    {
        var now = DateTime.Now;
        try
        {
            lock (_gate)
            {
                AppPaths.EnsureDirectories();
                File.AppendAllText(
                    Path.Combine(AppPaths.Logs, $"app_{now:yyyyMMdd}.log"),
                    $"{now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
            }
        }
        catch
        {
        }
    }
}
