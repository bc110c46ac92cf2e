/*
 * Checks that SettingsService loads defaults when the settings file is missing, holds JSON null or
 * cannot be parsed, that saved values load back, and that nothing is written when saving is off.
 * All tests share one temporary home folder, so the constructor removes any file an earlier test
 * left behind.
 */
using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class SettingsServiceTests
{
    private readonly LogService _log = new();

    public SettingsServiceTests()
    {
        // The folder has to exist first, because File.Delete throws when the directory is missing
        // but not when only the file is absent.
        AppPaths.EnsureDirectories();
        File.Delete(AppPaths.SettingsFile);
    }

    [Fact]
    public void LoadWithoutFileGivesDefaults()
    {
        var settings = new SettingsService(_log, saveEnabled: true).Load();

        Assert.Equal("Standard", settings.DisplayMode);
        Assert.True(settings.Weather.Location.IsCurrentLocation);
    }

    [Fact]
    public void FileHoldingNullGivesDefaults()
    {
        File.WriteAllText(AppPaths.SettingsFile, "null");

        Assert.Equal("System", new SettingsService(_log, saveEnabled: true).Load().Language);
    }

    [Fact]
    public void SavedSettingsLoadBack()
    {
        var service = new SettingsService(_log, saveEnabled: true);
        var settings = new AppSettings { DisplayMode = "Detail", Language = "ja-JP" };
        settings.Clock.DisplaySizeLevel = -2;
        // The location is the DefaultLocations entry with this JmaOfficeCode, so the latitude
        // checked after reloading is that entry's 36.5947.
        settings.Weather.Location = DefaultLocations.All.Single(location => location.JmaOfficeCode == "170000");
        settings.Window.Left = 12.5;

        service.Save(settings);
        var loaded = service.Load();

        Assert.Equal(("Detail", "ja-JP", -2, 12.5), (loaded.DisplayMode, loaded.Language, loaded.Clock.DisplaySizeLevel, loaded.Window.Left));
        Assert.Equal(("170000", 36.5947, false), (loaded.Weather.Location.JmaOfficeCode, loaded.Weather.Location.Latitude, loaded.Weather.Location.IsCurrentLocation));
    }

    [Fact]
    public void BrokenFileIsMovedAsideAndDefaultsUsed()
    {
        File.WriteAllText(AppPaths.SettingsFile, "{ \"DisplayMode\": ");

        var settings = new SettingsService(_log, saveEnabled: true).Load();

        Assert.Equal("Standard", settings.DisplayMode);
        Assert.False(File.Exists(AppPaths.SettingsFile));
        // The unreadable file is renamed in AppData with a settings.json.broken_ prefix; no other
        // test here writes one, so exactly one is expected in the shared folder.
        Assert.Single(Directory.GetFiles(AppPaths.AppData, "settings.json.broken_*"));
    }

    [Fact]
    public void SaveIsSkippedWhenOff()
    {
        new SettingsService(_log, saveEnabled: false).Save(new AppSettings());

        Assert.False(File.Exists(AppPaths.SettingsFile));
    }
}
