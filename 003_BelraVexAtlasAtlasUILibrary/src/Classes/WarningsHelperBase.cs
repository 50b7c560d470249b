/*
 * Abstract component base declaring three operations that derived components must supply: checking
 * for changes, saving with a GridSaveOption and an optional pre-save function, and asking to open
 * the settings tab.
 */
using BelraVex.Atlas.AtlasUILibrary.Types;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public abstract class WarningsHelperBase : ComponentBase
{
    public abstract Task<bool?> CheckChanges(bool setMetaData = false);

    public abstract Task<bool?> SavePVSMap(GridSaveOption option, bool savingFromMarkup, Func<Task<Exception>> preSaveFunc = null);

    public abstract Task<bool> AskToOpenSettingsTab(RenderFragment<string> messageFragment, string arg);
}
