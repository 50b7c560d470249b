/*
 * Interface language choices; ReportTab checks for Ru when opening documentation tabs.
 */
namespace BelraVex.Atlas.AtlasCommonLibrary;

public enum AppLanguageType {
    En = 0,
    Ru = 1
}
