/*
 * Event data that pairs a grid category with a warning status; both are plain settable properties
 * with no checks.
 */
using System;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;

public class WarningAnalyticsArgs : EventArgs
{
    public GridCategoryType Category { get; set; }

    public WarningStatusType Status { get; set; }
}
