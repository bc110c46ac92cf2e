/*
 * Defines the per-user roaming data folder and the cache, log and settings paths under it, each
 * computed once when the type is first used.
 */
using System;
using System.IO;

namespace TvWeatherClock.Services
{
    public static class AppPaths
    {
        public static string AppData { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TvWeatherClock");
        public static string Cache { get; } = Path.Combine(AppData, "cache");
        public static string Logs { get; } = Path.Combine(AppData, "logs");
        public static string SettingsFile { get; } = Path.Combine(AppData, "settings.json");

        /// <summary>
        /// CreateDirectory does nothing for a folder that already exists, so this can be called
        /// repeatedly.
        /// </summary>
        public static void EnsureDirectories()
        {
            Directory.CreateDirectory(AppData);
            Directory.CreateDirectory(Cache);
            Directory.CreateDirectory(Logs);
        }
    }
}
