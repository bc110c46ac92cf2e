/*
 * Keeps the latest forecast as one indented JSON file in the app cache folder, reads it back
 * marked as cached data, and can wipe that folder's JSON files. The constructor makes sure the
 * folders exist before any save.
 */
using System.Text.Json;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class WeatherCacheService
{
    private readonly LogService _log;
    private readonly JsonSerializerOptions _jsonOptions = new() { WriteIndented = true };

    public WeatherCacheService(LogService log)
    {
        _log = log;
        AppPaths.EnsureDirectories();
    }

    public async Task SaveForecastAsync(WeatherForecast forecast, CancellationToken cancellationToken)
    {
        var path = Path.Combine(AppPaths.Cache, "latest_forecast.json");
        var tempPath = path + ".tmp";
        var json = JsonSerializer.Serialize(forecast, _jsonOptions);
        // Writing a .tmp file first and then moving it over the target replaces the real file
        // whole or not at all.
        await File.WriteAllTextAsync(tempPath, json, cancellationToken);
        File.Move(tempPath, path, true);
    }

    public async Task<WeatherForecast?> LoadLatestForecastAsync(CancellationToken cancellationToken)
    {
        var path = Path.Combine(AppPaths.Cache, "latest_forecast.json");
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            var raw = await File.ReadAllTextAsync(path, cancellationToken);
            // Default options read the file back correctly, because the save options only add
            // indentation.
            var forecast = JsonSerializer.Deserialize<WeatherForecast>(raw);
            if (forecast is not null)
            {
                forecast.IsCache = true;
                if (forecast.Current is not null)
                {
                    forecast.Current.IsCache = true;
                }
            }

            return forecast;
        }
        catch (Exception ex)
        {
            // Any failure, including cancellation or malformed JSON, is logged and treated as
            // having no cache.
            _log.Warn($"Weather cache ignored because it could not be read. reason={ex.Message}");
            return null;
        }
    }

    public void Clear()
    {
        if (!Directory.Exists(AppPaths.Cache))
        {
            return;
        }

        // A failed delete is logged and the loop moves on to the remaining files; .tmp files are
        // left in place.
        foreach (var file in Directory.EnumerateFiles(AppPaths.Cache, "*.json"))
        {
            try
            {
                File.Delete(file);
            }
            catch (Exception ex)
            {
                _log.Warn($"Cache delete failed file={file} reason={ex.Message}");
            }
        }
    }
}
