using System.Windows.Controls;
using System.Windows.Media;

namespace TvWeatherClock.Services;

/// <summary>
/// Keeps the colour chips in step with the colour text boxes, and the background colour row
/// enabled only while the background is shown.
/// </summary>
public sealed class SettingsDisplayAppearancePreviewController
{
    private readonly SettingsDisplayTabElements _elements;

    public SettingsDisplayAppearancePreviewController(SettingsDisplayTabElements elements)
    {
        _elements = elements;
    }

    public void WireEvents()
    {
        _elements.TextColorBox.TextChanged += (_, _) => UpdateColorPreviews();
        _elements.OutlineColorBox.TextChanged += (_, _) => UpdateColorPreviews();
        _elements.BackgroundColorBox.TextChanged += (_, _) => UpdateColorPreviews();
        _elements.BackgroundCheck.Checked += (_, _) => UpdateBackgroundColorEnabled();
        _elements.BackgroundCheck.Unchecked += (_, _) => UpdateBackgroundColorEnabled();
    }

    public void UpdateBackgroundColorEnabled()
    {
        _elements.BackgroundColorPanel.IsEnabled = _elements.BackgroundCheck.IsChecked == true;
    }

    public void UpdateColorPreviews()
    {
        UpdatePreview(_elements.TextColorBox, _elements.TextColorPreviewButton, _elements.TextColorPreviewChip);
        UpdatePreview(_elements.OutlineColorBox, _elements.OutlineColorPreviewButton, _elements.OutlineColorPreviewChip);
        UpdatePreview(_elements.BackgroundColorBox, _elements.BackgroundColorPreviewButton, _elements.BackgroundColorPreviewChip);
    }

    /// <summary>
    /// A code that does not parse leaves the chip empty and says so in the swatch's tooltip.
    /// </summary>
    private static void UpdatePreview(TextBox colorBox, Button previewButton, Border previewChip)
    {
        if (ColorHexService.TryParse(colorBox.Text, out var color))
        {
            previewChip.Background = new SolidColorBrush(color);
            previewButton.ToolTip = null;
            return;
        }

        previewChip.Background = Brushes.Transparent;
        previewButton.ToolTip = LocalizationService.Get("ColorInvalidCode");
    }
}
