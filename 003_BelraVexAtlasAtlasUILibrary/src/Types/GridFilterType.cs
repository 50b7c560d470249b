/*
 * Grid filter kinds, with explicit values from zero to five.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Types;

public enum GridFilterType
{
    FilterCodes = 0,
    FilterSAST = 1,
    FilterMessages = 2,
    FilterProjects = 3,
    FilterFiles = 4,
    FilterDefaultOrder = 5,
}
