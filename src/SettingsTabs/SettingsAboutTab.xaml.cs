/*
 * WPF user control whose constructor only loads the layout declared in its XAML.
 */
namespace TvWeatherClock.SettingsTabs
{
    public partial class SettingsAboutTab : System.Windows.Controls.UserControl
    {
        public SettingsAboutTab()
        {
            InitializeComponent();
        }
    }
}
