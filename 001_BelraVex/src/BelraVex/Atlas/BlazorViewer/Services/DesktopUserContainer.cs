/*
 * Implements the viewer user container on top of DesktopUserSettingsManager. Name, theme,
 * language, window size, maximize flag and the workspace-as-root flag are read from Settings and
 * saved on change. The active main tab and the workspace panel state live only in fields of this
 * instance, so they are not persisted. Change methods return early when the value is unchanged.
 * Tab and highlight requests raise events that UI components subscribe to.
 */
using System;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.BlazorViewer.Services;

public partial class DesktopUserContainer : IViewerUserContainer
{
  private readonly ThemeProvider _themeProvider;
  private readonly DesktopUserSettingsManager _userSettingsManager;

  private AppTabType mainTabType;
  private bool workspacePanelOpen;

  public DesktopUserContainer(DesktopUserSettingsManager userSettingsManager, ThemeProvider themeProvider)
  {
    _themeProvider = themeProvider;
    _userSettingsManager = userSettingsManager;
  }

  public string UserName => _userSettingsManager.Settings.UserName;

  public AppThemeType Theme => _userSettingsManager.Settings.Theme;

  /// <summary>
  /// Settings is read with a null-conditional here, so a missing Settings object yields the enum's
  /// default instead of throwing.
  /// </summary>
  public AppLanguageType Language => _userSettingsManager.Settings?.Language ?? default;

  public TimeZoneInfo UserTimeZoneInfo { get; private set; } = TimeZoneInfo.Local;

  public bool MacOS { get; set; }

  public EventHandler UserNameChanged { get; set; }

  public EventHandler LanguageChanged { get; set; }

  /// <summary>
  /// UserNameChanged fires before the save, so handlers see the new name even if saving fails
  /// afterwards.
  /// </summary>
  public void ChangeUserName(string value)
  {
    if (UserName == value)
      return;
    
    _userSettingsManager.Settings.UserName = value;
    UserNameChanged?.Invoke(this, EventArgs.Empty);
    _userSettingsManager.SaveUserSettings();
  }

  /// <summary>
  /// The theme is pushed to ThemeProvider before saving, so the UI switches even if the save is
  /// skipped or fails.
  /// </summary>
  public void ChangeTheme(AppThemeType theme)
  {
    if (Theme.Equals(theme))
      return;
    
    _userSettingsManager.Settings.Theme = theme;
    _themeProvider.SetTheme(theme);
    _userSettingsManager.SaveUserSettings();
  }

  public void ChangeLanguage(AppLanguageType language)
  {
    if (Language.Equals(language))
      return;
    
    _userSettingsManager.Settings.Language = language;
    LanguageChanged?.Invoke(this, EventArgs.Empty);
    _userSettingsManager.SaveUserSettings();
  }
  
  /// <summary>
  /// A null argument falls back to the local time zone, so UserTimeZoneInfo is never null.
  /// </summary>
  public void SetTimeZoneInfo(TimeZoneInfo timeZoneInfo)
  {
    UserTimeZoneInfo = timeZoneInfo ?? TimeZoneInfo.Local;
  }

  public int? AppWidth => _userSettingsManager.Settings.AppWidth;
  
  public int? AppHeight => _userSettingsManager.Settings.AppHeight;
  
  public bool AppMaximize => _userSettingsManager.Settings.AppMaximize;
  
  public bool WorkspaceAsSourceTreeRoot => _userSettingsManager.Settings.WorkspaceAsSourceTreeRoot;

  public AppTabType MainTabType => mainTabType;
  
  public bool WorkspacePanelOpen => workspacePanelOpen;
  
  public EventHandler<AppTabType> MainTabChanged { get; set; }
  
  public EventHandler TreeRootHighlightRequested { get; set; }
  
  public EventHandler BasePathHighlightRequested { get; set; }
  
  public EventHandler WorkspacePanelOpenChanged { get; set; }

  /// <summary>
  /// AppWidth and AppHeight are nullable. Before the first save, for example null compared with
  /// 1200, the check fails and the size is stored.
  /// </summary>
  public void ChangeAppSize(int width, int height)
  {
    if (AppWidth == width && AppHeight == height)
      return;
    
    _userSettingsManager.Settings.AppWidth = width;
    _userSettingsManager.Settings.AppHeight = height;
    _userSettingsManager.SaveUserSettings();
  }

  public void ChangeAppMaximize(bool maximize)
  {
    if (AppMaximize.Equals(maximize))
      return;
    
    _userSettingsManager.Settings.AppMaximize = maximize;
    _userSettingsManager.SaveUserSettings();
  }

  public void ChangeWorkspaceAsSourceTreeRoot(bool value)
  {
    if (WorkspaceAsSourceTreeRoot.Equals(value))
      return;
    
    _userSettingsManager.Settings.WorkspaceAsSourceTreeRoot = value;
    _userSettingsManager.SaveUserSettings();
  }

  /// <summary>
  /// This state is held only in memory, and silent suppresses the change event.
  /// </summary>
  public void ChangeWorkspacePanelOpen(bool value, bool silent = false)
  {
    if (WorkspacePanelOpen.Equals(value))
      return;
    
    workspacePanelOpen = value;
    if (!silent)
      WorkspacePanelOpenChanged?.Invoke(this, EventArgs.Empty);
  }

  /// <summary>
  /// Switching to the tab that is already active raises no MainTabChanged event.
  /// </summary>
  public void OpenMainTab(AppTabType type)
  {
    if (MainTabType.Equals(type))
      return;
    
    mainTabType = type;
    MainTabChanged?.Invoke(this, type);
  }

  /// <summary>
  /// The Settings tab is opened first. The highlight request fires even when that tab is already
  /// active.
  /// </summary>
  public void RequestTreeRootHighlight()
  {
    OpenMainTab(AppTabType.Settings);
    TreeRootHighlightRequested?.Invoke(this, EventArgs.Empty);
  }

  public void RequestBasePathHighlight()
  {
    OpenMainTab(AppTabType.Settings);
    BasePathHighlightRequested?.Invoke(this, EventArgs.Empty);
  }
}
