/*
 * Handles language changes in a combo box so that settings are not applied for every item passed
 * while the drop-down is open. Instead, one apply is scheduled when the list closes. Changes made
 * while settings are loading are ignored in both paths. Nothing happens until WireEvents has been
 * called.
 */
using System.Windows.Controls;

namespace TvWeatherClock.Services;

public sealed class SettingsLanguageComboController
{
    private readonly ComboBox _languageCombo;
    private readonly Func<bool> _isLoadingSettings;
    private readonly Action _scheduleApplySettings;
    private bool _hasPendingSelection;

    public SettingsLanguageComboController(
        ComboBox languageCombo,
        Func<bool> isLoadingSettings,
        Action scheduleApplySettings)
    {
        _languageCombo = languageCombo;
        _isLoadingSettings = isLoadingSettings;
        _scheduleApplySettings = scheduleApplySettings;
    }

    public void WireEvents()
    {
        _languageCombo.SelectionChanged += OnLanguageSelectionChanged;
        _languageCombo.DropDownClosed += OnLanguageDropDownClosed;
    }

    private void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_isLoadingSettings())
        {
            return;
        }

        if (_languageCombo.IsDropDownOpen)
        {
            // This flag is cleared only by the close handler, which then schedules one apply.
            _hasPendingSelection = true;
            return;
        }

        _scheduleApplySettings();
    }

    private void OnLanguageDropDownClosed(object? sender, EventArgs e)
    {
        // If the list closes without a change, or while loading, nothing is scheduled, and a
        // pending flag stays set.
        if (_isLoadingSettings() || !_hasPendingSelection)
        {
            return;
        }

        _hasPendingSelection = false;
        _scheduleApplySettings();
    }
}
