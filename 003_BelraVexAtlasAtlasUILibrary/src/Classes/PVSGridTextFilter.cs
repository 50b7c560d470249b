/*
 * One text filter for the warnings grid: its filter type, a function that reads the text from each
 * warning, the value, and ValueEquals and Disabled flags.
 */
using System;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public class PVSGridTextFilter
{
    public string Value { get; set; }

    public GridFilterType Type { get; set; }

    public Func<AtlasWarning, string> TextAccessor { get; set; }

    public bool ValueEquals { get; set; }

    public bool Disabled { get; set; }

    /// <summary>
    /// Only the type and accessor are set here; Value starts null and both flags start false.
    /// </summary>
    public PVSGridTextFilter(GridFilterType type, Func<AtlasWarning, string> textAccessor)
    {
        Type = type;
        TextAccessor = textAccessor;
    }
}
