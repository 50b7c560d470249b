/*
 * Theme choices for the app: follow the system, light or dark.
 */
namespace BelraVex.Atlas.AtlasCommonLibrary;

public enum AppThemeType {
    System = 0,
    Light = 1,
    Dark = 2
}
