/*
 * User control for a settings tab; InitializeComponent loads its XAML-declared layout.
 */
using System.Windows.Controls;

namespace TvWeatherClock.SettingsTabs;

/// <summary>天気設定タブ。</summary>
public partial class SettingsWeatherTab : UserControl
{
    public SettingsWeatherTab()
    {
        InitializeComponent();
    }
}
