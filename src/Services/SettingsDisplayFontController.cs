/*
 * Opens a modal font picker from a single button. The picker is seeded with the display tab's
 * normalized font family and the current UI theme. On confirmation, the chosen family goes back
 * through the tab's FontFamily setter, which formats it for the text box, and a settings apply is
 * scheduled. Cancelling changes nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TvWeatherClock.Services;

public sealed class SettingsDisplayFontController
{
    private readonly Window _owner;
    private readonly SettingsDisplayTabController _displayTabController;
    private readonly Button _selectFontButton;
    private readonly Func<string> _getUiTheme;
    private readonly Action _scheduleApplySettings;

    public SettingsDisplayFontController(
        Window owner,
        SettingsDisplayTabController displayTabController,
        Button selectFontButton,
        Func<string> getUiTheme,
        Action scheduleApplySettings)
    {
        _owner = owner;
        _displayTabController = displayTabController;
        _selectFontButton = selectFontButton;
        _getUiTheme = getUiTheme;
        _scheduleApplySettings = scheduleApplySettings;
    }

    public void WireEvents()
    {
        _selectFontButton.Click += (_, _) => SelectFont();
    }

    private void SelectFont()
    {
        var picker = new FontSelectionWindow(_displayTabController.FontFamily, _getUiTheme())
        {
            Owner = _owner
        };

        // Any result other than true, including null when the window is simply closed, is treated
        // as a cancel.
        if (picker.ShowDialog() != true)
        {
            return;
        }

        _displayTabController.FontFamily = picker.SelectedFontFamily;
        _scheduleApplySettings();
    }
}
