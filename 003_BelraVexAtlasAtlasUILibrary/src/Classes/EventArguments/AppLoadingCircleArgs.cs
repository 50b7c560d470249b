/*
 * Event data that shows or hides a loading circle, identified by a locker id and carrying its
 * parameters.
 */
using System;

namespace BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;

public class AppLoadingCircleArgs : EventArgs
{
    public bool Visible { get; set; }

    public string LockerId { get; set; }

    public LoadingCircleParameters Parameters { get; set; }
}
