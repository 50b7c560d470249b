/*
 * Warning severity levels, numbered from Blocker (0) down to Info (4).
 */
namespace BelraVex.Atlas.AtlasCommonLibrary;

public enum WarningSeverityType {
    Blocker = 0,
    Critical = 1,
    Major = 2,
    Minor = 3,
    Info = 4
}
