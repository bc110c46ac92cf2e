/*
 * Reacts to a change of the display-mode combo by looking up the chosen preset and pushing its
 * values into the clock, weather and display tabs, then scheduling a settings apply. Changes are
 * ignored while settings are loading or while the display tab rebuilds its localized texts. Both
 * of those set the combo's selection in code, and reacting to them would overwrite the loaded
 * appearance values with the preset's.
 */
using System;
using System.Windows.Controls;

namespace TvWeatherClock.Services;

public sealed class SettingsDisplayModeController
{
    private readonly ComboBox _displayModeCombo;
    private readonly SettingsDisplayTabController _displayTabController;
    private readonly SettingsClockTabController _clockTabController;
    private readonly SettingsWeatherTabController _weatherTabController;
    private readonly Func<bool> _isLoadingSettings;
    private readonly Action _scheduleApplySettings;

    public SettingsDisplayModeController(
        ComboBox displayModeCombo,
        SettingsDisplayTabController displayTabController,
        SettingsClockTabController clockTabController,
        SettingsWeatherTabController weatherTabController,
        Func<bool> isLoadingSettings,
        Action scheduleApplySettings)
    {
        _displayModeCombo = displayModeCombo;
        _displayTabController = displayTabController;
        _clockTabController = clockTabController;
        _weatherTabController = weatherTabController;
        _isLoadingSettings = isLoadingSettings;
        _scheduleApplySettings = scheduleApplySettings;
    }

    public void WireEvents()
    {
        _displayModeCombo.SelectionChanged += OnDisplayModeChanged;
    }

    private void OnDisplayModeChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_isLoadingSettings() || _displayTabController.IsRefreshingLocalizedTexts)
        {
            return;
        }

        // DisplayMode falls back to "Standard" when nothing is selected, so the catalog lookup
        // always receives a name.
        ApplyDisplayMode(_displayTabController.DisplayMode);
        _scheduleApplySettings();
    }

    private void ApplyDisplayMode(string preset)
    {
        ApplyDisplayModeValues(DisplayModePresetCatalog.Get(preset));
    }

    /// <summary>
    /// The clock tab gets the whole preset, the weather tab only its enabled flag, and the display
    /// tab the appearance values it owns.
    /// </summary>
    private void ApplyDisplayModeValues(DisplayModePreset preset)
    {
        _clockTabController.ApplyPreset(preset);
        _weatherTabController.SetWeatherEnabled(preset.WeatherEnabled);
        _displayTabController.ApplyPresetAppearance(preset);
    }
}
