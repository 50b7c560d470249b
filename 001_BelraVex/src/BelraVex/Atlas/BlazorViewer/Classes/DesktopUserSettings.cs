/*
 * Holds the viewer's per-user preferences and maps them to Newtonsoft.Json property names. The
 * name and path setters trim and cap their input, so values read back from JSON are limited the
 * same way as values typed in the UI. Create builds a fresh instance whose language follows the
 * current thread's UI culture and whose grid filters start from ResetGridSelections.
 */
using System.Threading;

using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary;
using BelraVex.Atlas.AtlasUILibrary.Interfaces;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;

using Newtonsoft.Json;

namespace BelraVex.Atlas.BlazorViewer.Classes;

public partial class DesktopUserSettings : IUserSettings
{
    /// <summary>
    /// Russian UI cultures get AppLanguageType.Ru and all others En; the grid filters are then
    /// reset so a new user starts from the same default view that ResetGridSelections restores.
    /// </summary>
    public static IUserSettings Create()
    {
        var settings = new DesktopUserSettings()
        {
            Language = AtlasUtils.IsRuCulture(Thread.CurrentThread.CurrentUICulture)
                ? AppLanguageType.Ru
                : AppLanguageType.En,
        };
        settings.ResetGridSelections();
        return settings;
    }
    
    [JsonProperty(PropertyName = "name")]
    public string? UserName
    {
        get => userName;
        set
        {
            // Cuts the validated name to UsernameMaxLength characters; Math.Min keeps Substring in
            // range when the name is shorter, so with a cap of 32 a 10-character name stays whole
            // and a 50-character one keeps its first 32.
            var resultName = UIUtils.ValidateUserName(value);
            userName = resultName.Substring(0, Math.Min(UIConsts.UsernameMaxLength, resultName.Length));
        }
    }

    [JsonProperty(PropertyName = "base-path")]
    public string? BasePath
    {
        get => basePath;
        set
        {
            // Null is stored as is, because Trim cannot be called on it.
            if (value is null)
            {
                basePath = value;
                return;
            }

            // Trimming comes before the length cap, so surrounding spaces never use up any of the
            // LargeInputMaxLength characters.
            var resultValue = value.Trim();
            basePath = resultValue.Substring(0, Math.Min(UIConsts.LargeInputMaxLength, resultValue.Length));
        }
    }
    
    [JsonProperty(PropertyName = "source-tree-root")]
    public string? SourceTreeRoot
    {
        get => sourceTreeRoot;
        set
        {
            if (value is null)
            {
                sourceTreeRoot = value;
                return;
            }

            // Same trim-then-cap rule as BasePath, with the same LargeInputMaxLength limit.
            var resultValue = value.Trim();
            sourceTreeRoot = resultValue.Substring(0, Math.Min(UIConsts.LargeInputMaxLength, resultValue.Length));
        }
    }

    /// <summary>
    /// Starts at the default name, so an instance that never gets a name still returns one.
    /// </summary>
    private string? userName = UIConsts.DefaultUserName;
    private string? basePath;
    private string? sourceTreeRoot;

    public AppLanguageType Language { get; set; }

    public AppThemeType Theme { get; set; }

    public int? AppWidth { get; set; }

    public int? AppHeight { get; set; }

    public bool AppMaximize { get; set; }

    public bool WorkspaceAsSourceTreeRoot { get; set; }

    public string? WorkspacePath { get; set; }

    public string? EVBENORReportFilePath { get; set; }

    public bool MarkupPanelOpened { get; set; } = true;

    public bool BasePathEnabled { get; set; }

    public AppDataMode AppDataMode { get; set; }

    public GridCategoryType GridCategory { get; set; }

    public WarningStatusType? GridStatus { get; set; }

    public List<string> ReportTabFiles { get; set; } = [];

    public HashSet<WarningSeverityType> GridSeverityTypes { get; set; } = [];

    public List<double?> GridColumnsWidth { get; set; } = [];

    public bool GridShowFullPaths { get; set; }

    public bool GridShowColumnDefaultOrder { get; set; } = true;

    public bool GridShowColumnProject { get; set; } = true;

    public bool GridShowColumnSCMAuthor { get; set; }

    public bool GridShowColumnSCMDate { get; set; }

    public bool GridShowColumnSCMRevision { get; set; }

    public bool GridShowColumnStatus { get; set; } = true;

    public bool GridShowColumnSeverity { get; set; } = true;

    /// <summary>
    /// Sets the status filter to Unmarked and the category to General, and replaces the severity
    /// set with Blocker, Critical, Major and Minor; any other values chosen earlier are dropped.
    /// </summary>
    public void ResetGridSelections()
    {
        GridStatus = WarningStatusType.Unmarked;
        GridCategory = GridCategoryType.General;
        GridSeverityTypes =
        [
            WarningSeverityType.Blocker,
            WarningSeverityType.Critical,
            WarningSeverityType.Major,
            WarningSeverityType.Minor
        ];
    }
}
