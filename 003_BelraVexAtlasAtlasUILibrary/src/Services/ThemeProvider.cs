/*
 * Holds the app's theme choice and the MudBlazor theme object, and decides whether dark mode is in
 * effect. It combines the explicit choice with the system preference, which Accept reads and then
 * keeps watching. Every change, whether from SetTheme, SetColorScheme or the system, raises
 * OnChange so listeners can read IsDarkMode and MudTheme again. The default palettes are built
 * once in the static constructor and shared by all instances.
 */
using System;
using System.Threading.Tasks;
using MudBlazor;
using MudBlazor.Utilities;
using BelraVex.Atlas.AtlasCommonLibrary;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public class ThemeProvider
{
    public static readonly PaletteLight DefaultPaletteLight;

    public static readonly PaletteDark DefaultPaletteDark;

    private static readonly string DefaultPrimaryColorLight;

    private static readonly string DefaultPrimaryLightenColorLight;

    private static readonly string DefaultAppbarBackgroundLight;

    private static readonly string DefaultPrimaryColorDark;

    private static readonly string DefaultPrimaryLightenColorDark;

    /// <summary>
    /// Stays false until Accept runs, so before that the System theme reads as light.
    /// </summary>
    private bool _isSystemDarkMode;

    public AppThemeType Theme { get; private set; } = AppThemeType.System;

    /// <summary>
    /// Dark gives true. System follows the tracked system preference. Any other value gives false.
    /// </summary>
    public bool IsDarkMode
    {
        get {
            if (Theme.Equals(AppThemeType.Dark)) {
                return true;
            }

            return Theme.Equals(AppThemeType.System) && _isSystemDarkMode;
        }
    }

    public MudTheme MudTheme { get; private init; }
    
    public EventHandler OnChange;

    public ThemeProvider() {
        // Every instance starts with the same static default palette objects. Changing a property
        // on one of them would affect all instances, whereas SetColorScheme replaces the
        // references instead.
        MudTheme = new MudTheme {
            PaletteLight = DefaultPaletteLight,
            PaletteDark = DefaultPaletteDark,
        };
    }

    /// <summary>
    /// Reads the current system preference first, then subscribes, so IsDarkMode is right even
    /// before the first change notification.
    /// </summary>
    public async Task Accept(MudThemeProvider mudThemeProvider) {
        _isSystemDarkMode = await mudThemeProvider.GetSystemDarkModeAsync();
        await mudThemeProvider.WatchSystemDarkModeAsync(OnSystemPreferenceChanged);
    }

    public void SetTheme(AppThemeType theme) {
        Theme = theme;
        UpdateTheme();
    }

    public void SetColorScheme(PaletteLight paletteLight, PaletteDark paletteDark) {
        MudTheme.PaletteLight = paletteLight;
        MudTheme.PaletteDark = paletteDark;
        UpdateTheme();
    }

    /// <summary>
    /// Only raises OnChange. Listeners must read the new state themselves.
    /// </summary>
    private void UpdateTheme() {
        OnChange?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Called by MudThemeProvider when the system preference changes. It updates the flag and
    /// notifies listeners even when the theme is not System.
    /// </summary>
    private Task OnSystemPreferenceChanged(bool newValue) {
        _isSystemDarkMode = newValue;
        UpdateTheme();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The fields have no initializers, so the color strings are set here first and then used to
    /// build the palettes. Building a palette before these assignments would pass nulls.
    /// </summary>
    static ThemeProvider()
    {
        DefaultPrimaryColorLight = Colors.LightBlue.Darken1;
        DefaultPrimaryLightenColorLight = Colors.LightBlue.Darken1;
        DefaultAppbarBackgroundLight = Colors.LightBlue.Default;
        DefaultPrimaryColorDark = Colors.LightBlue.Default;
        DefaultPrimaryLightenColorDark = Colors.LightBlue.Default;
        DefaultPaletteLight = CreatePaletteLight(DefaultPrimaryColorLight, DefaultPrimaryLightenColorLight, DefaultAppbarBackgroundLight);
        DefaultPaletteDark = CreatePaletteDark(DefaultPrimaryColorDark, DefaultPrimaryLightenColorDark);
    }

    public static PaletteLight CreatePaletteLight(string primaryColor, string primaryLightenColor, string appbarBackground)
    {
        return new PaletteLight {
            Primary = primaryColor,
            PrimaryLighten = primaryLightenColor,
            AppbarBackground = appbarBackground,
            TableStriped = Colors.Gray.Lighten3,
            Dark = Colors.Orange.Accent4,
            Info = "#594AE2"
        };
    }

    public static PaletteDark CreatePaletteDark(string primaryColor, string primaryLightenColor)
    {
        return new PaletteDark {
            Primary = primaryColor,
            PrimaryLighten = primaryLightenColor,
            DarkContrastText = Colors.Gray.Lighten1,
            Dark = Colors.Orange.Accent4,
            Info = "#776be7",
            TextDisabled = Colors.Gray.Darken1
        };
    }
}
