/*
 * Shows OK-only message boxes owned by the given window and titled with the localized app name,
 * with an information icon or a warning icon.
 */
using System.Windows;

namespace TvWeatherClock.Services
{
    public static class AppMessageBoxService
    {
        public static void ShowInformation(Window owner, string message)
        {
            MessageBox.Show(owner, message, LocalizationService.Get("AppName"), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static void ShowWarning(Window owner, string message)
        {
            MessageBox.Show(owner, message, LocalizationService.Get("AppName"), MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
