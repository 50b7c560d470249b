/*
 * Base for the container that holds the workspace tree: derived classes supply the path and the
 * file handling, while this class builds, stores and searches the WorkspaceViewItem tree.
 * ChangeWorkspace builds a tree from the folder using the allowed extensions, and only after a
 * successful build updates the path, replaces the items, shows a success snack and returns null;
 * on failure it returns the error and leaves the current state as it was. Replacing the items
 * makes the root items visible, expands a lone root and then raises WorkspaceItemsChanged.
 */
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Services;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public abstract class WorkspaceContainerBase : IWorkspaceContainer
{
    public abstract string WorkspacePath { get; }

    public List<WorkspaceViewItem> WorkspaceItems { get; protected set; }

    /// <summary>
    /// A settable delegate property, so assigning with = replaces existing handlers, while +=
    /// combines them.
    /// </summary>
    public EventHandler WorkspaceItemsChanged { get; set; }

    public abstract void ChangeWorkspacePath(string path);

    public EventHandler<WorkspaceFileArgs> WorkspaceFileChanged { get; set; }

    public abstract void ChangeWorkspaceFile(WorkspaceFileArgs args);

    public void SetRootItemsVisible()
    {
        if (WorkspaceItems == null)
        {
            return;
        }

        foreach (WorkspaceViewItem item in WorkspaceItems)
        {
            item.Visible = true;
        }

        // A single root is expanded so its contents show at once; with several roots all stay
        // collapsed.
        if (WorkspaceItems.Count.Equals(1))
        {
            WorkspaceItems.First().SetExpanded(true);
        }
    }

    public Exception ChangeWorkspace(AtlasSnackbar snackbar, string path, string successfulMessage)
    {
        (List<WorkspaceViewItem> items, Exception ex) = WorkspaceTreeBuilder.BuildTreeByExtensions<WorkspaceViewItem>(path, UIConsts.AllWorkspaceExtensions);
        if (ex != null)
        {
            return ex;
        }

        // A null tree without an exception is reported as a DirectoryNotFoundException for the
        // path.
        if (items == null)
        {
            return new System.IO.DirectoryNotFoundException(path);
        }

        // The path is set before the items, so handlers of WorkspaceItemsChanged already see the
        // new path.
        ChangeWorkspacePath(path);
        ChangeWorkspaceItems(items);

        snackbar.AddSuccessSnack(successfulMessage);

        return null;
    }

    public void ChangeWorkspaceItems(List<WorkspaceViewItem> items)
    {
        WorkspaceItems = items;
        SetRootItemsVisible();

        WorkspaceItemsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Depth-first search comparing each item's Value to path with ordinal string equality, so path
    /// must be in the same normalized form that items store; returns the first match or null.
    /// Children that are not WorkspaceViewItem are skipped.
    /// </summary>
    public WorkspaceViewItem FindFileInWorkspace(IEnumerable<WorkspaceViewItem> items, string path)
    {
        if (items == null)
        {
            return null;
        }

        foreach (WorkspaceViewItem wItem in items)
        {
            if (wItem.Value.Equals(path))
            {
                return wItem;
            }

            WorkspaceViewItem childRes = FindFileInWorkspace(wItem.ChildrenList.OfType<WorkspaceViewItem>(), path);
            if (childRes != null)
            {
                return childRes;
            }
        }

        return null;
    }
}
