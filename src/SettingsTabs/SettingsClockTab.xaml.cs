/*
 * WPF user control whose only code builds its XAML-declared layout on construction.
 */
namespace TvWeatherClock.SettingsTabs
{
    public partial class SettingsClockTab : System.Windows.Controls.UserControl
    {
        public SettingsClockTab()
        {
            InitializeComponent();
        }
    }
}
