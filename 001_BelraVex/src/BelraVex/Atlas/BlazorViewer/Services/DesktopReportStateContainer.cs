/*
 * Holds the desktop viewer's report and grid state. Most values are read straight from
 * DesktopUserSettingsManager.Settings and written back through Change methods. Each Change method
 * returns early when the value is unchanged, and otherwise mutates Settings and calls
 * SaveUserSettings. Only some of them also raise an event. The class also links other services: a
 * warnings replacement updates the report path, and a workspace file change opens the report view
 * through the viewer user container. It further keeps in-memory diagnostic documentation buffers
 * that back up a DocumentationStorage. The event subscriptions made in the constructor are removed
 * in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.BlazorViewer.Services;

public partial class DesktopReportStateContainer : IReportStateContainer, IDisposable
{
  private readonly WarningsManager _warningsManager;
  private readonly DesktopUserSettingsManager _userSettingsManager;
  private readonly IViewerUserContainer _viewerUserContainer;
  private readonly IWorkspaceContainer _workspaceContainer;

  public DesktopReportStateContainer(WarningsManager warningsManager, DesktopUserSettingsManager userSettingsManager,
    IViewerUserContainer viewerUserContainer, IWorkspaceContainer workspaceContainer)
  {
    _warningsManager = warningsManager;
    _userSettingsManager = userSettingsManager;
    _viewerUserContainer = viewerUserContainer;
    _workspaceContainer = workspaceContainer;
    // These two subscriptions tie this container's lifetime to the two services. They are undone
    // in IDisposable.Dispose.
    _warningsManager.WarningsReplaced += OnWarningsChanged;
    _workspaceContainer.WorkspaceFileChanged += OnWorkspaceFileChanged;
  }

  /// <summary>
  /// These buffers hold diagnostic HTML that AppendDiagnosticHtml adds at runtime.
  /// GetDiagnosticHtml consults them only after the storage lookup yields null.
  /// </summary>
  public Dictionary<string, string> DocumentationBuf { get; init; } = [];

  public Dictionary<string, string> DocumentationRuBuf { get; init; } = [];

  /// <summary>
  /// Both PVS-named members are aliases that return the EVBENOR-named values.
  /// </summary>
  public string PVSReportFilePath => EVBENORReportFilePath;

  public string PVSReportDisplayName => EVBENORReportDisplayName;

  public string EVBENORReportDisplayName { get; private set; }

  public bool ReadOnly { get; private set; }

  /// <summary>
  /// This is replaced on every ChangeReadOnly call, even when ReadOnly itself does not change.
  /// </summary>
  public Func<string> ReadOnlyReasonFunc { get; private set; }

  public EventHandler<WarningAnalyticsArgs> ReportTabOpened { get; set; }

  public EventHandler StatisticsOpened { get; set; }

  public EventHandler SourceTreeRootChanged { get; set; }

  public EventHandler BasePathChanged { get; set; }

  public EventHandler ReadOnlyChanged { get; set; }

  public EventHandler NeedReportTabRender { get; set; }

  public EventHandler OnApplyUserSettingsTabsRequested { get; set; }

  public EventHandler<AppLoadingCircleArgs> AppLoadingCircleChanged { get; set; }

  /// <summary>
  /// These properties have no local copy, so they always reflect the current Settings object.
  /// </summary>
  public string EVBENORReportFilePath => _userSettingsManager.Settings.EVBENORReportFilePath;
  
  public string SettingsSourceTreeRoot => _userSettingsManager.Settings.SourceTreeRoot;
  
  public bool MarkupPanelOpened => _userSettingsManager.Settings.MarkupPanelOpened;
  
  public bool BasePathEnabled => _userSettingsManager.Settings.BasePathEnabled;
  
  public string BasePath => _userSettingsManager.Settings.BasePath;
  
  public AppDataMode AppDataMode => _userSettingsManager.Settings.AppDataMode;
  
  public GridCategoryType GridCategory => _userSettingsManager.Settings.GridCategory;
  
  public WarningStatusType? GridStatus => _userSettingsManager.Settings.GridStatus;

  public IEnumerable<string> ReportTabs => _userSettingsManager.Settings.ReportTabFiles.AsEnumerable();

  public IEnumerable<WarningSeverityType> GridSeverityTypes => _userSettingsManager.Settings.GridSeverityTypes;

  public IEnumerable<double?> GridColumnsWidth => _userSettingsManager.Settings.GridColumnsWidth.AsEnumerable();

  public bool GridShowFullPaths => _userSettingsManager.Settings.GridShowFullPaths;

  public bool GridShowColumnDefaultOrder => _userSettingsManager.Settings.GridShowColumnDefaultOrder;
  
  public bool GridShowColumnProject => _userSettingsManager.Settings.GridShowColumnProject;
  
  public bool GridShowColumnSCMAuthor => _userSettingsManager.Settings.GridShowColumnSCMAuthor;
  
  public bool GridShowColumnSCMDate => _userSettingsManager.Settings.GridShowColumnSCMDate;
  
  public bool GridShowColumnSCMRevision => _userSettingsManager.Settings.GridShowColumnSCMRevision;
  
  public bool GridShowColumnStatus => _userSettingsManager.Settings.GridShowColumnStatus;
  
  public bool GridShowColumnSeverity => _userSettingsManager.Settings.GridShowColumnSeverity;

  private void OnWarningsChanged(object sender, WarningsLoadingArgs args)
  {
    ChangeEVBENORReportFilePath(args.SourcePath, args.SourceDisplayName);
  }

  private void OnWorkspaceFileChanged(object sender, WorkspaceFileArgs _)
  {
    OpenReportView();
  }

  /// <summary>
  /// When the workspace is the source tree root, the workspace path wins and the stored
  /// SourceTreeRoot is ignored without being cleared.
  /// </summary>
  public string GetCurrentSourceTreeRoot()
  {
    return _viewerUserContainer.WorkspaceAsSourceTreeRoot
      ? _workspaceContainer.WorkspacePath
      : SettingsSourceTreeRoot;
  }
  
  public void ChangeAppDataMode(AppDataMode mode)
  {
    if (mode.Equals(_userSettingsManager.Settings.AppDataMode))
      return;
    
    _userSettingsManager.Settings.AppDataMode = mode;
    _userSettingsManager.SaveUserSettings();
  }

  public void ChangePVSReportFilePath(string path, string displayName = "") => ChangeEVBENORReportFilePath(path, displayName);

  /// <summary>
  /// The display name is assigned before the equality check, so it updates even when the path is
  /// already stored. A warnings replacement with the same path but a new name still changes
  /// EVBENORReportDisplayName.
  /// </summary>
  public void ChangeEVBENORReportFilePath(string path, string displayName = "")
  {
    EVBENORReportDisplayName = displayName;
    
    // The path is normalized before comparing, so the stored value and the comparison use the same
    // form.
    path = AtlasUtils.NormalizePath(path);
    if (_userSettingsManager.Settings.EVBENORReportFilePath == path)
      return;
    
    _userSettingsManager.Settings.EVBENORReportFilePath = path;
    _userSettingsManager.SaveUserSettings();
  }

  /// <summary>
  /// With force set to true, the value is saved and SourceTreeRootChanged is raised even if it
  /// equals the stored root.
  /// </summary>
  public void ChangeSourceTreeRoot(string value, bool force = false)
  {
    if (_userSettingsManager.Settings.SourceTreeRoot == value && !force)
      return;

    _userSettingsManager.Settings.SourceTreeRoot = value;
    _userSettingsManager.SaveUserSettings();
    SourceTreeRootChanged?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// This method and ChangeBasePath raise the same BasePathChanged event, so listeners cannot tell
  /// which of the two changed.
  /// </summary>
  public void ChangeBasePathEnabled(bool value)
  {
    if (BasePathEnabled.Equals(value))
      return;
    
    _userSettingsManager.Settings.BasePathEnabled = value;
    _userSettingsManager.SaveUserSettings();
    BasePathChanged?.Invoke(this, EventArgs.Empty);
  }
  
  public void ChangeBasePath(string value)
  {
    if (BasePath == value)
      return;
    
    _userSettingsManager.Settings.BasePath = value;
    _userSettingsManager.SaveUserSettings();
    BasePathChanged?.Invoke(this, EventArgs.Empty);
  }

  public void ChangeMarkupPanelOpened(bool value)
  {
    if (_userSettingsManager.Settings.MarkupPanelOpened.Equals(value))
      return;
    
    _userSettingsManager.Settings.MarkupPanelOpened = value;
    _userSettingsManager.SaveUserSettings();
  }

  /// <summary>
  /// If the value is unchanged, only the reason function is replaced and no ReadOnlyChanged event
  /// fires.
  /// </summary>
  public void ChangeReadOnly(bool value, Func<string> reasonFunc)
  {
    ReadOnlyReasonFunc = reasonFunc;
    
    if (ReadOnly.Equals(value))
      return;

    ReadOnly = value;
    ReadOnlyChanged?.Invoke(this, EventArgs.Empty);
  }
  
  /// <summary>
  /// New tabs go to the front, and duplicates are ignored. For example, with tabs [a, b], adding c
  /// gives [c, a, b], and then adding a leaves the list and file untouched.
  /// </summary>
  public void AddReportTab(string filePath)
  {
    if (_userSettingsManager.Settings.ReportTabFiles.Contains(filePath))
      return;
    
    _userSettingsManager.Settings.ReportTabFiles.Insert(0, filePath);
    _userSettingsManager.SaveUserSettings();
  }
  
  public void RemoveReportTab(string filePath)
  {
    // Saving happens only when List.Remove reports that the path was present.
    if (_userSettingsManager.Settings.ReportTabFiles.Remove(filePath))
      _userSettingsManager.SaveUserSettings();
  }

  public void ClearReportTabs()
  {
    if (_userSettingsManager.Settings.ReportTabFiles.Count.Equals(0))
      return;
    
    _userSettingsManager.Settings.ReportTabFiles.Clear();
    _userSettingsManager.SaveUserSettings();
  }
  
  public void AddGridSeverity(WarningSeverityType severity)
  {
    // The settings are saved only when Add returns true, that is, when the severity was newly
    // added.
    if (_userSettingsManager.Settings.GridSeverityTypes.Add(severity))
      _userSettingsManager.SaveUserSettings();
  }
  
  public void RemoveGridSeverity(WarningSeverityType severity)
  {
    if (_userSettingsManager.Settings.GridSeverityTypes.Remove(severity))
      _userSettingsManager.SaveUserSettings();
  }

  public void ChangeGridStatus(WarningStatusType? status)
  {
    // The status is nullable, so this equality also covers null. Setting null while it is already
    // null skips the save.
    if (_userSettingsManager.Settings.GridStatus == status)
      return;
    
    _userSettingsManager.Settings.GridStatus = status;
    _userSettingsManager.SaveUserSettings();
  }
  
  public void ChangeGridCategory(GridCategoryType category)
  {
    if (_userSettingsManager.Settings.GridCategory.Equals(category))
      return;
    
    _userSettingsManager.Settings.GridCategory = category;
    _userSettingsManager.SaveUserSettings();
  }

  /// <summary>
  /// The toggles from here down follow the same compare, assign and save pattern, and none of them
  /// raises an event.
  /// </summary>
  public void ChangeGridShowFullPaths(bool value)
  {
    if (_userSettingsManager.Settings.GridShowFullPaths.Equals(value))
      return;
    
    _userSettingsManager.Settings.GridShowFullPaths = value;
    _userSettingsManager.SaveUserSettings();
  }

  public void ChangeGridShowColumnDefaultOrder(bool value)
  {
    if (_userSettingsManager.Settings.GridShowColumnDefaultOrder.Equals(value))
      return;

    _userSettingsManager.Settings.GridShowColumnDefaultOrder = value;
    _userSettingsManager.SaveUserSettings();
  }
  
  public void ChangeGridShowColumnProject(bool value)
  {
    if (_userSettingsManager.Settings.GridShowColumnProject.Equals(value))
      return;

    _userSettingsManager.Settings.GridShowColumnProject = value;
    _userSettingsManager.SaveUserSettings();
  }
  
  public void ChangeGridShowColumnSCMAuthor(bool value)
  {
    if (_userSettingsManager.Settings.GridShowColumnSCMAuthor.Equals(value))
      return;

    _userSettingsManager.Settings.GridShowColumnSCMAuthor = value;
    _userSettingsManager.SaveUserSettings();
  }
  
  public void ChangeGridShowColumnSCMDate(bool value)
  {
    if (_userSettingsManager.Settings.GridShowColumnSCMDate.Equals(value))
      return;

    _userSettingsManager.Settings.GridShowColumnSCMDate = value;
    _userSettingsManager.SaveUserSettings();
  }
  
  public void ChangeGridShowColumnSCMRevision(bool value)
  {
    if (_userSettingsManager.Settings.GridShowColumnSCMRevision.Equals(value))
      return;

    _userSettingsManager.Settings.GridShowColumnSCMRevision = value;
    _userSettingsManager.SaveUserSettings();
  }
  
  public void ChangeGridShowColumnStatus(bool value)
  {
    if (_userSettingsManager.Settings.GridShowColumnStatus.Equals(value))
      return;

    _userSettingsManager.Settings.GridShowColumnStatus = value;
    _userSettingsManager.SaveUserSettings();
  }
  
  public void ChangeGridShowColumnSeverity(bool value)
  {
    if (_userSettingsManager.Settings.GridShowColumnSeverity.Equals(value))
      return;

    _userSettingsManager.Settings.GridShowColumnSeverity = value;
    _userSettingsManager.SaveUserSettings();
  }

  /// <summary>
  /// Unlike the other setters, this method always replaces the whole list and saves, even if the
  /// values are identical.
  /// </summary>
  public void SetGridColumnWidth(IEnumerable<double?> values)
  {
    _userSettingsManager.Settings.GridColumnsWidth.Clear();
    _userSettingsManager.Settings.GridColumnsWidth.AddRange(values);
    _userSettingsManager.SaveUserSettings();
  }

  public void ResetGridSelections(bool saving = true)
  {
    _userSettingsManager.Settings.ResetGridSelections();

    if (saving)
      _userSettingsManager.SaveUserSettings();
  }
  
  /// <summary>
  /// Each step below saves on its own when it changes something. SetGridColumnWidth always saves.
  /// Passing string.Empty to ChangeEVBENORReportFilePath also clears the display name.
  /// SaveUserSettingsForce is then called as an additional step when forceSave is true.
  /// </summary>
  public void ResetReportSettings(bool forceSave = true)
  {
    ClearReportTabs();
    SetGridColumnWidth([]);
    ChangeAppDataMode(AppDataMode.None);
    ChangeEVBENORReportFilePath(string.Empty);
    
    if (forceSave)
      _userSettingsManager.SaveUserSettingsForce();
  }

  public void ApplyUserSettingsTabs()
  {
    OnApplyUserSettingsTabsRequested?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Handlers run after a 10 ms delay. A caller that awaits this method resumes only after
  /// AppLoadingCircleChanged has been invoked.
  /// </summary>
  public async Task ChangeAppLoadingCircle(AppLoadingCircleArgs args)
  {
    await Task.Delay(10);
    AppLoadingCircleChanged?.Invoke(this, args);
  }

  /// <summary>
  /// OpenMainTab raises MainTabChanged only if the tab actually changes, but ReportTabOpened always
  /// fires. The args may be null, as when a workspace file change triggers this method.
  /// </summary>
  public void OpenReportView(WarningAnalyticsArgs args = null)
  {
    _viewerUserContainer.OpenMainTab(AppTabType.Report);
    ReportTabOpened?.Invoke(this, args);
  }

  public void OpenStatisticsView()
  {
    _viewerUserContainer.OpenMainTab(AppTabType.Statistics);
    StatisticsOpened?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// A null or empty code returns null. Any language other than En uses the Ru dictionaries.
  /// Storage entries take priority over the buffers. For example, an En lookup of a code absent
  /// from Docs but present in DocumentationBuf returns the buffered HTML.
  /// </summary>
  public string GetDiagnosticHtml(DocumentationStorage documentationStorage, AppLanguageType language, string code)
  {
    if (string.IsNullOrEmpty(code))
      return null;

    return language.Equals(AppLanguageType.En)
      ? documentationStorage.Docs.GetValueOrDefault(code) ?? DocumentationBuf.GetValueOrDefault(code)
      : documentationStorage.DocsRu.GetValueOrDefault(code) ?? DocumentationRuBuf.GetValueOrDefault(code);
  }

  /// <summary>
  /// TryAdd keeps the first content added for a code, and later appends for that code are ignored.
  /// </summary>
  public void AppendDiagnosticHtml(string code, string content, bool isRu)
  {
    if (isRu)
      DocumentationRuBuf.TryAdd(code, content);
    else
      DocumentationBuf.TryAdd(code, content);
  }

  /// <summary>
  /// This is an explicit implementation, so it is reachable only through an IDisposable reference.
  /// It detaches exactly the two handlers attached in the constructor.
  /// </summary>
  void IDisposable.Dispose()
  {
    _warningsManager.WarningsReplaced -= OnWarningsChanged;
    _workspaceContainer.WorkspaceFileChanged -= OnWorkspaceFileChanged;
  }
}
