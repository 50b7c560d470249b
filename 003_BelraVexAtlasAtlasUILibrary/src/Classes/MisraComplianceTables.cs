/*
 * Builds the guideline table for one MISRA category by calling that standard's factory, then
 * stamps each entry's Guideline with its dictionary key.
 */
using System.Collections.Generic;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public static partial class MisraComplianceTables
{
    public static Dictionary<string, MisraComplianceData> CreateMisraTableByCategory(GridCategoryType type)
    {
        // Any other category maps to null rather than throwing, and the caller receives that null.
        Dictionary<string, MisraComplianceData> table = type switch
        {
            GridCategoryType.MISRAC2012 => CreateMisraTableC2012(),
            GridCategoryType.MISRAC2023 => CreateMisraTableC2023(),
            GridCategoryType.MISRACpp2008 => CreateMisraTableCPP2008(),
            GridCategoryType.MISRACpp2023 => CreateMisraTableCPP2023(),
            _ => null
        };

        if (table == null)
        {
            return null;
        }

        // Overwrites whatever Guideline the factory set, so each entry always matches its lookup
        // key.
        foreach ((string key, MisraComplianceData value) in table)
        {
            value.Guideline = key;
        }

        return table;
    }
}
