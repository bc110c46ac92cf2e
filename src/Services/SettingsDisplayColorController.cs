/*
 * Lets the user pick the clock's text, outline and background colors through a modal picker
 * dialog, and writes the chosen hex string into the display tab's color text boxes. Each color has
 * a main button and a preview button, and both route to the same selector. A selector passes the
 * current value, a localized default name and a fixed default hex to SelectColor. SelectColor
 * refreshes the previews and schedules a settings apply only after the dialog is confirmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TvWeatherClock.Services;

public sealed class SettingsDisplayColorController
{
    /// <summary>
    /// Defaults handed to the picker for each color, in WPF's eight-digit #AARRGGBB form, where the
    /// first pair is the alpha channel.
    /// </summary>
    private const string DefaultTextColor = "#FFFFFFFF";
    private const string DefaultBackgroundColor = "#66000000";
    private const string DefaultOutlineColor = "#D90B1118";

    private readonly Window _owner;
    private readonly SettingsDisplayTabController _displayTabController;
    private readonly Button _textColorButton;
    private readonly Button _textColorPreviewButton;
    private readonly Button _outlineColorButton;
    private readonly Button _outlineColorPreviewButton;
    private readonly Button _backgroundColorButton;
    private readonly Button _backgroundColorPreviewButton;
    private readonly Func<string> _getUiTheme;
    private readonly Action _scheduleApplySettings;

    public SettingsDisplayColorController(
        Window owner,
        SettingsDisplayTabController displayTabController,
        Button textColorButton,
        Button textColorPreviewButton,
        Button outlineColorButton,
        Button outlineColorPreviewButton,
        Button backgroundColorButton,
        Button backgroundColorPreviewButton,
        Func<string> getUiTheme,
        Action scheduleApplySettings)
    {
        _owner = owner;
        _displayTabController = displayTabController;
        _textColorButton = textColorButton;
        _textColorPreviewButton = textColorPreviewButton;
        _outlineColorButton = outlineColorButton;
        _outlineColorPreviewButton = outlineColorPreviewButton;
        _backgroundColorButton = backgroundColorButton;
        _backgroundColorPreviewButton = backgroundColorPreviewButton;
        _getUiTheme = getUiTheme;
        _scheduleApplySettings = scheduleApplySettings;
    }

    /// <summary>
    /// Handlers are added and never removed. Each call adds one more handler per button, so calling
    /// this twice makes a single click open the picker twice in a row.
    /// </summary>
    public void WireEvents()
    {
        _textColorButton.Click += (_, _) => SelectTextColor();
        _textColorPreviewButton.Click += (_, _) => SelectTextColor();
        _outlineColorButton.Click += (_, _) => SelectOutlineColor();
        _outlineColorPreviewButton.Click += (_, _) => SelectOutlineColor();
        _backgroundColorButton.Click += (_, _) => SelectBackgroundColor();
        _backgroundColorPreviewButton.Click += (_, _) => SelectBackgroundColor();
    }

    private void SelectTextColor()
    {
        // The default's display name is looked up on every click, so it follows the current UI
        // language. The hex default is a constant and does not change with the language.
        SelectColor(_displayTabController.TextColor, LocalizationService.Get("DefaultTextColor"), DefaultTextColor, selectedColor =>
        {
            _displayTabController.TextColor = selectedColor;
        });
    }

    private void SelectBackgroundColor()
    {
        SelectColor(_displayTabController.BackgroundColor, LocalizationService.Get("DefaultBackgroundColor"), DefaultBackgroundColor, selectedColor =>
        {
            _displayTabController.BackgroundColor = selectedColor;
        });
    }

    private void SelectOutlineColor()
    {
        SelectColor(_displayTabController.OutlineColor, LocalizationService.Get("DefaultOutlineColor"), DefaultOutlineColor, selectedColor =>
        {
            _displayTabController.OutlineColor = selectedColor;
        });
    }

    /// <summary>
    /// The dialog's Owner is the settings window, so it is shown as a child of that window. The
    /// updateColor delegate decides which text box receives the confirmed value.
    /// </summary>
    private void SelectColor(string currentColor, string defaultColorName, string defaultColorHex, Action<string> updateColor)
    {
        var picker = new ColorPickerWindow(
            currentColor,
            _getUiTheme(),
            defaultColorName,
            defaultColorHex)
        {
            Owner = _owner
        };

        // ShowDialog blocks until the picker closes and returns a nullable bool. Only an explicit
        // true counts as confirmation, so cancelling or closing the window leaves the color
        // unchanged and schedules nothing.
        if (picker.ShowDialog() != true)
        {
            return;
        }

        // The order matters. The text box is written first so UpdateColorPreviews reads the new
        // value, and the apply is scheduled last so it sees the updated state.
        updateColor(picker.SelectedColorHex);
        _displayTabController.UpdateColorPreviews();
        _scheduleApplySettings();
    }
}
