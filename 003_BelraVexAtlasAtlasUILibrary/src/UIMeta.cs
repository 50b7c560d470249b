/*
 * Process-wide flag telling UI code whether it runs as desktop.
 */
namespace BelraVex.Atlas.AtlasUILibrary;

public static class UIMeta
{
    public static bool IsDesktop { get; set; }
}
