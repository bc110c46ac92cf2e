using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;

namespace TvWeatherClock.Services;

/// <summary>
/// Turns the UiTheme setting ("System", "Light", "Dark") into a palette and hands it to
/// UiThemeWpfElementService. "System" follows the Windows app theme; any other value counts as
/// "System" too.
/// </summary>
internal static class UiThemeService
{
    private const string PersonalizeKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

    private static readonly UiThemePalette LightPalette = new(
        WindowBackground: Solid(0xF3F3F3),
        ControlBackground: Solid(0xFFFFFF),
        InputBackground: Solid(0xFFFFFF),
        DisabledInputBackground: Solid(0xF0F0F0),
        ButtonBackground: Solid(0xFDFDFD),
        ButtonHoverBackground: Solid(0xE5F1FB),
        ButtonPressedBackground: Solid(0xCCE4F7),
        Text: Solid(0x1B1B1B),
        InputText: Solid(0x000000),
        DisabledText: Solid(0x8A8A8A),
        ButtonText: Solid(0x1B1B1B),
        SelectedTabBackground: Solid(0xFFFFFF),
        SelectedTabText: Solid(0x000000),
        TabHoverBackground: Solid(0xE5F1FB),
        Border: Solid(0xADADAD),
        DisabledBorder: Solid(0xD6D6D6),
        LinkText: Solid(0x0067C0),
        LinkHoverText: Solid(0x003E92));

    private static readonly UiThemePalette DarkPalette = new(
        WindowBackground: Solid(0x202020),
        ControlBackground: Solid(0x2B2B2B),
        InputBackground: Solid(0x2D2D2D),
        DisabledInputBackground: Solid(0x262626),
        ButtonBackground: Solid(0x3A3A3A),
        ButtonHoverBackground: Solid(0x454545),
        ButtonPressedBackground: Solid(0x2F2F2F),
        Text: Solid(0xF0F0F0),
        InputText: Solid(0xFFFFFF),
        DisabledText: Solid(0x7A7A7A),
        ButtonText: Solid(0xFFFFFF),
        SelectedTabBackground: Solid(0x3A3A3A),
        SelectedTabText: Solid(0xFFFFFF),
        TabHoverBackground: Solid(0x333333),
        Border: Solid(0x555555),
        DisabledBorder: Solid(0x3A3A3A),
        LinkText: Solid(0x60CDFF),
        LinkHoverText: Solid(0x99EBFF));

    public static void ApplyToSettingsWindow(Window window, string theme) =>
        UiThemeWpfElementService.ApplyToSettingsWindow(window, IsDark(theme) ? DarkPalette : LightPalette);

    public static void ApplyToContextMenu(ContextMenu menu, string theme) =>
        UiThemeWpfElementService.ApplyToContextMenu(menu, IsDark(theme) ? DarkPalette : LightPalette);

    /// <summary>
    /// For "System", Windows stores AppsUseLightTheme = 0 when apps use the dark theme; a missing
    /// value means light.
    /// </summary>
    public static bool IsDark(string theme) => theme switch
    {
        "Dark" => true,
        "Light" => false,
        _ => Registry.GetValue(PersonalizeKey, "AppsUseLightTheme", null) is 0,
    };

    private static SolidColorBrush Solid(uint rgb)
    {
        var brush = new SolidColorBrush(Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb));
        // Frozen, because these brushes are shared by every window and menu.
        brush.Freeze();
        return brush;
    }
}
