/*
 * Contract for a service that holds the current workspace path and its view items, with handlers
 * for item and file changes and methods to switch, update and search them.
 */
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Services;

namespace BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

public interface IWorkspaceContainer
{
    #region Properties

    string WorkspacePath { get; }

    List<WorkspaceViewItem> WorkspaceItems { get; }

    /// <summary>
    /// These are settable delegate properties rather than events, so any holder can replace or
    /// invoke them directly.
    /// </summary>
    EventHandler WorkspaceItemsChanged { get; set; }

    EventHandler<WorkspaceFileArgs> WorkspaceFileChanged { get; set; }

    #endregion Properties

    #region Methods

    void SetRootItemsVisible();

    Exception ChangeWorkspace(AtlasSnackbar snackbar, string path, string successfulMessage);

    void ChangeWorkspacePath(string path);

    void ChangeWorkspaceFile(WorkspaceFileArgs args);

    void ChangeWorkspaceItems(List<WorkspaceViewItem> items);

    WorkspaceViewItem? FindFileInWorkspace(IEnumerable<WorkspaceViewItem> items, string path);

    #endregion Methods
}
