/*
 * Ways to save grid data: plain, with source files, or warnings only.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Types;

public enum GridSaveOption
{
    JustSave = 0,
    WithSourceFiles = 1,
    JustWarnings = 2,
}
