/*
 * Four application tab kinds with explicit values from zero to three.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Types;

public enum AppTabType
{
    Report = 0,
    Statistics = 1,
    History = 2,
    Settings = 3
}
