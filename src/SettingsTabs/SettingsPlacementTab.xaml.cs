/*
 * Settings tab control; its constructor just builds the visual tree declared in XAML.
 */
using System.Windows.Controls;

namespace TvWeatherClock.SettingsTabs;

/// <summary>ウィンドウ配置タブ。</summary>
public partial class SettingsPlacementTab : UserControl
{
    public SettingsPlacementTab()
    {
        InitializeComponent();
    }
}
