/*
 * Central holder for the current warning list and the active warning. It broadcasts changes
 * through event properties that other components subscribe to. Apart from the change check in
 * WarningsHasChanges, it only stores values and raises events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public class WarningsManager
{
    public AtlasWarning ActiveWarning { get; set; }

    public List<AtlasWarning> Warnings { get; set; }

    /// <summary>
    /// True when any warning has changed actions or a state other than Unchanged. A null list gives
    /// false.
    /// </summary>
    public bool WarningsHasChanges => Warnings?.Any(r => r.ActionsStateChanged || !r.State.Equals(AtlasCoreLibrary.Types.EntityStateType.Unchanged)) ?? false;

    public EventHandler WarningsSaved { get; set; }

    public EventHandler WarningsUpdated { get; set; }
    
    public EventHandler<AtlasWarning> WarningUpdated { get; set; }

    public EventHandler<AtlasWarning> ActiveWarningReplaced { get; set; }
    
    public EventHandler<WarningsLoadingArgs> WarningsReplaced { get; set; }

    public EventHandler<int> FindWarningNeeded { get; set; }

    public void NotifyWarningsUpdated()
    {
        WarningsUpdated?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    /// A null sender is replaced by the manager. The per-warning event is always followed by the
    /// general update event.
    /// </summary>
    public void NotifyWarningUpdated(object sender, AtlasWarning warning)
    {
        WarningUpdated?.Invoke(sender ?? this, warning);
        NotifyWarningsUpdated();
    }

    /// <summary>
    /// Without a FilterWarningID, the active warning is cleared after subscribers have seen the new
    /// list. With one, the active warning is left unchanged here.
    /// </summary>
    public void ReplaceWarnings(WarningsLoadingArgs args)
    {
        Warnings = args.Warnings;
        WarningsReplaced?.Invoke(this, args);
        if (!args.FilterWarningID.HasValue)
        {
            ReplaceActiveWarning(null);
        }
    }

    /// <summary>
    /// Setting the warning that is already active does nothing unless force is true. Passing null
    /// clears the active warning and still raises the event.
    /// </summary>
    public void ReplaceActiveWarning(AtlasWarning warning, bool force = false)
    {
        if (!force && ActiveWarning == warning)
        {
            return;
        }        

        ActiveWarning = warning;
        
        ActiveWarningReplaced?.Invoke(this, warning);
    }

    public void FindWarning(int defaultOrder)
    {
        FindWarningNeeded?.Invoke(this, defaultOrder);
    }
}
