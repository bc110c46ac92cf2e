/*
 * Opens the log folder through the system shell. The data folders are created first so the path
 * exists, and any failure is logged rather than thrown.
 */
using System;
using System.Diagnostics;

namespace TvWeatherClock.Services
{
    public sealed class AppLogFolderController
    {
        private readonly LogService _log;

        public AppLogFolderController(LogService log)
        {
            _log = log;
        }

        public void OpenFolder()
        {
            try
            {
                AppPaths.EnsureDirectories();
                Process.Start(new ProcessStartInfo(AppPaths.Logs) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                _log.Error("Open logs folder failed.", ex);
            }
        }
    }
}
