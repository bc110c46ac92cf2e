/*
 * Dialog for picking an ARGB color from palette buttons, a hex text box, an alpha slider or the
 * Windows color dialog. Every route ends in SetSelectedColor, which updates the preview, hex box,
 * slider and percentage label together and raises _isUpdating so the change events it triggers do
 * not re-enter it. The caller reads SelectedColorHex after DialogResult is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using TvWeatherClock.Services;
using Forms = System.Windows.Forms;
using WpfColor = System.Windows.Media.Color;

namespace TvWeatherClock;

public partial class ColorPickerWindow : Window
{
    /// <summary>
    /// Set only while SetSelectedColor writes to the controls; the text and slider handlers return
    /// early while it is true, which stops programmatic changes from feeding back into
    /// SetSelectedColor.
    /// </summary>
    private bool _isUpdating;

    public string SelectedColorHex { get; private set; }

    public ColorPickerWindow(
        string currentColorHex,
        string uiTheme,
        string? defaultColorName = null,
        string? defaultColorHex = null)
    {
        InitializeComponent();

        // An unparsable starting value falls back to opaque white, so the window opens with a
        // valid selection.
        SelectedColorHex = ColorHexService.TryNormalize(currentColorHex, out var normalized)
            ? normalized
            : "#FFFFFFFF";

        PaletteGroupsControl.ItemsSource = ColorPaletteCatalog.CreateGroups(defaultColorName, defaultColorHex);
        SetSelectedColor(SelectedColorHex);
        SetPreview(CurrentColorPreview, SelectedColorHex);
        UiThemeService.ApplyToSettingsWindow(this, uiTheme);
        // Title bar theming waits for SourceInitialized because the native window handle does not
        // exist before then.
        SourceInitialized += (_, _) => WindowTitleBarThemeService.Apply(this, uiTheme);
    }

    private void OnPaletteColorClick(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.DataContext is ColorPaletteChoice choice)
        {
            SetSelectedColor(choice.Hex);
        }
    }

    private void OnHexTextChanged(object sender, TextChangedEventArgs e)
    {
        if (_isUpdating)
        {
            return;
        }

        if (!ColorHexService.TryNormalize(HexBox.Text, out var normalized))
        {
            ValidationText.Text = LocalizationService.Get("ColorValidationHex");
            OkButton.IsEnabled = false;
            return;
        }

        ValidationText.Text = "";
        OkButton.IsEnabled = true;
        // updateHexBox is false so the box keeps exactly what the user typed instead of being
        // rewritten mid-edit to the normalized form.
        SetSelectedColor(normalized, updateHexBox: false);
    }

    private void OnAlphaValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (_isUpdating || !ColorHexService.TryParse(SelectedColorHex, out _))
        {
            return;
        }

        // The slider value is rounded before the byte cast, e.g. 127.6 becomes 128 rather than
        // being truncated to 127.
        var alpha = (byte)Math.Round(AlphaSlider.Value);
        SetSelectedColor(ColorHexService.WithAlpha(SelectedColorHex, alpha));
    }

    private void OnOpenWindowsColorDialogClick(object sender, RoutedEventArgs e)
    {
        if (!ColorHexService.TryParse(SelectedColorHex, out var currentColor))
        {
            return;
        }

        using var dialog = new Forms.ColorDialog
        {
            AllowFullOpen = true,
            FullOpen = true,
            AnyColor = true,
            SolidColorOnly = false,
            Color = System.Drawing.Color.FromArgb(currentColor.R, currentColor.G, currentColor.B)
        };

        if (dialog.ShowDialog(new Win32WindowHandle(new WindowInteropHelper(this).Handle)) != Forms.DialogResult.OK)
        {
            return;
        }

        // The Windows dialog has no alpha channel, so the alpha of the color before the dialog
        // opened is reattached to the chosen RGB.
        var selectedWpfColor = WpfColor.FromArgb(currentColor.A, dialog.Color.R, dialog.Color.G, dialog.Color.B);
        SetSelectedColor(ColorHexService.ToHex(selectedWpfColor));
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        // OK re-reads the hex box rather than SelectedColorHex; unparsable text leaves the dialog
        // open.
        if (!ColorHexService.TryNormalize(HexBox.Text, out var normalized))
        {
            return;
        }

        SelectedColorHex = normalized;
        DialogResult = true;
    }

    private void OnCancelClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    private void SetSelectedColor(string hex, bool updateHexBox = true)
    {
        if (!ColorHexService.TryParse(hex, out var color))
        {
            return;
        }

        _isUpdating = true;
        SelectedColorHex = ColorHexService.ToHex(color);
        SetPreview(SelectedColorPreview, SelectedColorHex);

        if (updateHexBox)
        {
            HexBox.Text = SelectedColorHex;
        }

        AlphaSlider.Value = color.A;
        // Alpha is shown as a rounded percentage, e.g. A = 128 gives 128 / 255 * 100 ≈ 50.2,
        // displayed as 50%.
        AlphaText.Text = $"{Math.Round(color.A / 255d * 100d)}%";
        ValidationText.Text = "";
        OkButton.IsEnabled = true;
        _isUpdating = false;
    }

    private static void SetPreview(Border border, string hex)
    {
        if (ColorHexService.TryParse(hex, out var color))
        {
            border.Background = new SolidColorBrush(color);
        }
    }

    /// <summary>
    /// Wraps this window's handle in the WinForms owner interface so the color dialog opens modal
    /// to this window.
    /// </summary>
    private sealed class Win32WindowHandle : Forms.IWin32Window
    {
        public Win32WindowHandle(nint handle)
        {
            Handle = handle;
        }

        public nint Handle { get; }
    }
}
