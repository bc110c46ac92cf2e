/*
 * Stores the application settings as indented JSON in a fixed file. Save writes to a sibling .tmp
 * file first and then puts it in place, so a failed write leaves the old file alone. A settings
 * file that cannot be used can be moved aside under a name that carries the local time.
 */
using System.IO;
using System.Text.Json;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

internal sealed class SettingsFileStore
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true
    };

    public bool Exists()
    {
        return File.Exists(AppPaths.SettingsFile);
    }

    public AppSettings Load()
    {
        var json = File.ReadAllText(AppPaths.SettingsFile);
        return JsonSerializer.Deserialize<AppSettings>(json, JsonOptions)!;
    }

    public void Save(AppSettings settings)
    {
        AppPaths.EnsureDirectories();

        var tmp = AppPaths.SettingsFile + ".tmp";
        var json = JsonSerializer.Serialize(settings, JsonOptions);
        File.WriteAllText(tmp, json);

        // File.Replace needs the destination to exist, so the very first save moves the temp file
        // into place instead.
        if (File.Exists(AppPaths.SettingsFile))
        {
            File.Replace(tmp, AppPaths.SettingsFile, null);
        }
        else
        {
            File.Move(tmp, AppPaths.SettingsFile);
        }
    }

    public string CreateBrokenSettingsPath()
    {
        // The timestamp goes down to the second, so two calls within the same second give the same
        // path.
        return Path.Combine(AppPaths.AppData, $"settings.json.broken_{DateTime.Now:yyyyMMddHHmmss}");
    }

    public void TryMoveBrokenFile(string brokenPath)
    {
        // Any failure is swallowed, so not being able to move the file never stops the caller.
        try
        {
            if (File.Exists(AppPaths.SettingsFile))
            {
                File.Move(AppPaths.SettingsFile, brokenPath);
            }
        }
        catch
        {
        }
    }
}
