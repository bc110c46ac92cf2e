/*
 * Pushes a UiThemePalette's brushes onto WPF UI. The settings window first gets the palette stored
 * as named resources, then its own background and text brush. A recursive walk of its visual tree
 * then sets brushes by element type, and a second walk sets only the tab headers. Context menus
 * get their own brushes plus the same type-based walk. Brushes follow each element's IsEnabled or
 * IsSelected at call time, so a later state change keeps the old brushes until a method here runs
 * again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TvWeatherClock.Services;

internal static class UiThemeWpfElementService
{
    public static void ApplyToSettingsWindow(Window window, UiThemePalette palette)
    {
        // Resources go in before any brush is set directly; the hover, pressed and link brushes
        // reach the UI only through these resources, since the direct walk never assigns them.
        ApplyThemeResources(window, palette);
        window.Background = palette.WindowBackground;
        window.Foreground = palette.Text;
        // The window itself matches the Control case, which sets its Foreground to the same Text
        // brush again.
        ApplyToElement(window, palette);
        ApplyTabHeaders(window, palette);
    }

    public static void ApplyToContextMenu(ContextMenu menu, UiThemePalette palette)
    {
        menu.Background = palette.ControlBackground;
        menu.Foreground = palette.Text;
        menu.BorderBrush = palette.Border;
        ApplyToElement(menu, palette);
    }

    private static void ApplyToElement(DependencyObject element, UiThemePalette palette)
    {
        // The first matching case wins and the later cases are broader, so order matters. Every
        // specific control listed here also derives from Control, and the Control case only
        // catches the unlisted ones, such as the window itself. TextBlock and Panel are not
        // controls, so they need their own cases. CheckBox derives from ButtonBase, not Button, so
        // it takes only the text brush.
        switch (element)
        {
            case TextBlock textBlock:
                textBlock.Foreground = palette.Text;
                break;
            case TextBox textBox:
                // Disabled inputs get the disabled background, text and border, and IsEnabled is
                // read only once, at this moment.
                textBox.Background = textBox.IsEnabled ? palette.InputBackground : palette.DisabledInputBackground;
                textBox.Foreground = textBox.IsEnabled ? palette.InputText : palette.DisabledText;
                textBox.BorderBrush = textBox.IsEnabled ? palette.Border : palette.DisabledBorder;
                break;
            case ComboBox comboBox:
                comboBox.Background = comboBox.IsEnabled ? palette.InputBackground : palette.DisabledInputBackground;
                comboBox.Foreground = comboBox.IsEnabled ? palette.InputText : palette.DisabledText;
                comboBox.BorderBrush = comboBox.IsEnabled ? palette.Border : palette.DisabledBorder;
                break;
            case ComboBoxItem comboBoxItem:
                comboBoxItem.Background = palette.InputBackground;
                comboBoxItem.Foreground = palette.InputText;
                break;
            case Button button:
                button.Background = palette.ButtonBackground;
                button.Foreground = palette.ButtonText;
                button.BorderBrush = palette.Border;
                break;
            case CheckBox checkBox:
                checkBox.Foreground = palette.Text;
                break;
            case TabControl tabControl:
                tabControl.Background = palette.WindowBackground;
                tabControl.BorderBrush = palette.Border;
                break;
            case TabItem tabItem:
                tabItem.Background = tabItem.IsSelected ? palette.SelectedTabBackground : palette.ControlBackground;
                tabItem.Foreground = tabItem.IsSelected ? palette.SelectedTabText : palette.Text;
                break;
            case MenuItem menuItem:
                menuItem.Background = palette.ControlBackground;
                menuItem.Foreground = palette.Text;
                break;
            case Separator separator:
                separator.Background = palette.Border;
                break;
            case Control control:
                control.Foreground = palette.Text;
                break;
            case Panel panel:
                // Panels are made transparent so that whatever lies behind them shows through.
                panel.Background = Brushes.Transparent;
                break;
        }

        // The recursion follows visual children only, so content that is not in the visual tree at
        // call time is not reached.
        var count = VisualTreeHelper.GetChildrenCount(element);
        for (var i = 0; i < count; i++)
        {
            ApplyToElement(VisualTreeHelper.GetChild(element, i), palette);
        }
    }

    private static void ApplyThemeResources(Window window, UiThemePalette palette)
    {
        // Each indexer assignment adds the key or replaces the earlier entry, so calling again
        // with another palette swaps every brush that lookups on these keys resolve to.
        window.Resources["ThemeWindowBackground"] = palette.WindowBackground;
        window.Resources["ThemeControlBackground"] = palette.ControlBackground;
        window.Resources["ThemeInputBackground"] = palette.InputBackground;
        window.Resources["ThemeDisabledInputBackground"] = palette.DisabledInputBackground;
        window.Resources["ThemeButtonBackground"] = palette.ButtonBackground;
        window.Resources["ThemeButtonHoverBackground"] = palette.ButtonHoverBackground;
        window.Resources["ThemeButtonPressedBackground"] = palette.ButtonPressedBackground;
        window.Resources["ThemeText"] = palette.Text;
        window.Resources["ThemeInputText"] = palette.InputText;
        window.Resources["ThemeDisabledText"] = palette.DisabledText;
        window.Resources["ThemeButtonText"] = palette.ButtonText;
        window.Resources["ThemeSelectedTabBackground"] = palette.SelectedTabBackground;
        window.Resources["ThemeSelectedTabText"] = palette.SelectedTabText;
        window.Resources["ThemeTabHoverBackground"] = palette.TabHoverBackground;
        window.Resources["ThemeBorder"] = palette.Border;
        window.Resources["ThemeDisabledBorder"] = palette.DisabledBorder;
        window.Resources["ThemeLinkText"] = palette.LinkText;
        window.Resources["ThemeLinkHoverText"] = palette.LinkHoverText;
    }

    private static void ApplyTabHeaders(DependencyObject element, UiThemePalette palette)
    {
        // Selected tabs take the selected background and text, and the others fall back to the
        // control background and the plain text brush.
        if (element is TabItem tabItem)
        {
            tabItem.Background = tabItem.IsSelected ? palette.SelectedTabBackground : palette.ControlBackground;
            tabItem.Foreground = tabItem.IsSelected ? palette.SelectedTabText : palette.Text;
        }

        var count = VisualTreeHelper.GetChildrenCount(element);
        for (var i = 0; i < count; i++)
        {
            ApplyTabHeaders(VisualTreeHelper.GetChild(element, i), palette);
        }
    }
}
