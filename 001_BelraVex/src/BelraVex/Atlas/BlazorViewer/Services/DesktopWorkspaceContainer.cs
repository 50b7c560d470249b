/*
 * Stores the workspace path in desktop user settings, normalizing it and saving only on change.
 * ChangeWorkspaceFile only raises WorkspaceFileChanged, which DesktopReportStateContainer handles
 * by opening the report view.
 */
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;

namespace BelraVex.Atlas.BlazorViewer.Services;

public partial class DesktopWorkspaceContainer : WorkspaceContainerBase
{
  private readonly DesktopUserSettingsManager _userSettingsManager;

  public DesktopWorkspaceContainer(DesktopUserSettingsManager userSettingsManager)
  {
    _userSettingsManager = userSettingsManager;
  }

  public override string WorkspacePath => _userSettingsManager.Settings.WorkspacePath;

  public override void ChangeWorkspacePath(string path)
  {
    // The path is normalized before comparing, so the stored and compared values share one form.
    path = AtlasUtils.NormalizePath(path);
    if (WorkspacePath == path)
      return;
    
    _userSettingsManager.Settings.WorkspacePath = path;
    _userSettingsManager.SaveUserSettings();
  }

  /// <summary>
  /// No settings are touched here. The args are only forwarded to subscribers.
  /// </summary>
  public override void ChangeWorkspaceFile(WorkspaceFileArgs args)
    => WorkspaceFileChanged?.Invoke(this, args);
}
