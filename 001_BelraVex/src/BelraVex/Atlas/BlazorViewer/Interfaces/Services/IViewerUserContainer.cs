/*
 * Extends the shared user container with desktop viewer state: window size and maximize flag,
 * whether the workspace serves as the source tree root, the active main tab, and the workspace
 * panel's open state. It also exposes change methods for these values and events that announce tab
 * switches, panel toggles and requests to highlight the tree root or base path.
 */
using System;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.BlazorViewer.Interfaces.Services;

public interface IViewerUserContainer : IUserContainer
{
  int? AppWidth { get; }
  
  int? AppHeight { get; }
  
  bool AppMaximize { get; }
  
  bool WorkspaceAsSourceTreeRoot { get; }
  
  AppTabType MainTabType { get; }
  
  bool WorkspacePanelOpen { get; }
  
  EventHandler<AppTabType> MainTabChanged { get; set; }

  EventHandler TreeRootHighlightRequested { get; set; }
  
  EventHandler BasePathHighlightRequested { get; set; }
  
  EventHandler WorkspacePanelOpenChanged { get; set; }
  
  void ChangeAppSize(int width, int height);
  
  void ChangeAppMaximize(bool maximize);
  
  void ChangeWorkspaceAsSourceTreeRoot(bool value);
  
  /// <summary>
  /// In DesktopUserContainer, silent updates the panel state without raising
  /// WorkspacePanelOpenChanged.
  /// </summary>
  void ChangeWorkspacePanelOpen(bool value, bool silent = false);

  void OpenMainTab(AppTabType type);
  
  void RequestTreeRootHighlight();
  
  void RequestBasePathHighlight();
}
