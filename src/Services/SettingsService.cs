using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class SettingsService
{
    private readonly LogService _log;
    private readonly bool _saveEnabled;
    private readonly SettingsFileStore _store = new();

    public SettingsService(LogService log, bool saveEnabled)
    {
        _log = log;
        _saveEnabled = saveEnabled;
    }

    /// <summary>
    /// Defaults when there is no file or it holds null. A file that cannot be read is moved aside,
    /// so the next save does not overwrite what the user may want to recover.
    /// </summary>
    public AppSettings Load()
    {
        if (!_store.Exists())
        {
            return new AppSettings();
        }

        try
        {
            return _store.Load() ?? new AppSettings();
        }
        catch (Exception ex)
        {
            var brokenPath = _store.CreateBrokenSettingsPath();
            _store.TryMoveBrokenFile(brokenPath);
            _log.Error($"Settings file could not be read; moved to {brokenPath} and defaults used.", ex);
            return new AppSettings();
        }
    }

    public void Save(AppSettings settings)
    {
        if (!_saveEnabled)
        {
            return;
        }

        try
        {
            _store.Save(settings);
        }
        catch (Exception ex)
        {
            _log.Error("Settings could not be saved.", ex);
        }
    }
}
