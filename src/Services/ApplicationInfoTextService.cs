/*
 * Produces localized version and build labels for the running assembly. It falls back to the
 * localized Unknown text when a value cannot be read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace TvWeatherClock.Services
{
    public static class ApplicationInfoTextService
    {
        public static string VersionText => LocalizationService.Get("VersionLabel") + " " + GetApplicationVersion();

        public static string BuildText => LocalizationService.Get("BuildLabel") + " " + GetApplicationBuild();

        public static string GetApplicationVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            return version is null ? LocalizationService.Get("Unknown") : $"{version.Major}.{version.Minor}.{version.Build}";
        }

        public static string GetApplicationBuild()
        {
            try
            {
                var assemblyPath = Assembly.GetExecutingAssembly().Location;
                // Location is empty when the assembly was not loaded from a file on disk, such as
                // inside a single-file bundle.
                if (string.IsNullOrWhiteSpace(assemblyPath) || !File.Exists(assemblyPath))
                {
                    return LocalizationService.Get("Unknown");
                }

                // The stamp is the file's last write time in local time. For example, a write at
                // 14:05 ends in .1405.
                return File.GetLastWriteTime(assemblyPath).ToString("yyyyMMdd.HHmm", CultureInfo.InvariantCulture);
            }
            catch
            {
                return LocalizationService.Get("Unknown");
            }
        }
    }
}
