/*
 * Event data carrying a workspace file path and a BySettings flag.
 */
using System;

namespace BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;

public class WorkspaceFileArgs : EventArgs
{
    public string FilePath { get; set; }

    public bool BySettings { get; set; }
}
