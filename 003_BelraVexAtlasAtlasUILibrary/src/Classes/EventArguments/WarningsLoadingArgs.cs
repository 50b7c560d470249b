/*
 * Event data for a set of warnings loaded from a source: its path and display name, the warnings
 * list, an optional warning ID filter and a BySettings flag.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using System;
using System.Collections.Generic;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;

public class WarningsLoadingArgs : EventArgs
{
    public string SourcePath { get; set; }

    public string SourceDisplayName { get; set; }

    /// <summary>
    /// Starts as an empty list, so readers need no null check unless a caller assigns null.
    /// </summary>
    public List<AtlasWarning> Warnings { get; set; } = new List<AtlasWarning>();

    public int? FilterWarningID { get; set; }

    public bool BySettings { get; set; }
}
