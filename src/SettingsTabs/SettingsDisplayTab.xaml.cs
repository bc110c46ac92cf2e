/*
 * Code-behind whose only work is loading this settings tab's XAML-defined layout.
 */
using System.Windows.Controls;

namespace TvWeatherClock.SettingsTabs;

/// <summary>表示設定タブ。</summary>
public partial class SettingsDisplayTab : UserControl
{
    public SettingsDisplayTab()
    {
        InitializeComponent();
    }
}
