/*
 * Holds the UI layer's shared constants and lookup tables: input length limits, grid and
 * settings-saving thresholds, settings file and folder names, SARIF property keys, static asset
 * paths and CSS variable names. Alongside them are option arrays and maps built from core enums
 * and extension lists. The static readonly tables are built once during type initialization, while
 * AllWorkspaceExtensions is recomputed each time it is read.
 */
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary;

public class UIConsts
{
    public const int UsernameMaxLength = 30;
    public const int DefaultInputMaxLength = 100;
    public const int LargeInputMaxLength = 1000;

    public const int PVSGridRowHeight = 26;
    public const int PVSGridVirtualizeThreshold = 50;
    public const int WarningCommentMaxLength = 400;
    public const int UserSettingsSavingDelayMs = 3000;
    public const int PVSMapSavingCircleVisibleThreshold = 1;

    public const string DefaultUserName = "admin";
    public const string UserSettingsFileName = "pvsviewer.json";
    public const string UserSettingsPVSStudioFolder = @"Example Software/Atlas";
    /// <summary>
    /// %SRCROOT% is the conventional SARIF uriBaseId name for the source root that relative
    /// artifact URIs resolve against.
    /// </summary>
    public const string SARIFReportRelativeUriBaseIdPropertyKey = "%SRCROOT%";
    public const string SARIFReportStatusPropertyKey = "status";
    public const string SARIFReportSeverityPropertyKey = "severity";
    public const string SARIFReportCommentsPropertyKey = "comments";
    public const string GridFilterInvertMarker = "!";
    /// <summary>
    /// A tab character, so text built with this delimiter is tab-separated even though the name
    /// says Csv.
    /// </summary>
    public const string CsvDelimiter = "\t";
    /// <summary>
    /// Paths under _content/AtlasUILibrary follow the Razor class library static asset convention
    /// and resolve relative to the app's base URI.
    /// </summary>
    public const string LogoPath = "_content/AtlasUILibrary/img/atlas-logo.svg";
    public const string LogoMiniPath = "_content/AtlasUILibrary/img/atlas-logo-mini.svg";
    public const string LogoUnicornPath = "_content/AtlasUILibrary/img/logo_unicorn.png";
    public const string LogoWWWPath = "_content/AtlasUILibrary/img/world-wide-web-icon.png";
    public const string MisraLogoPath = "_content/AtlasUILibrary/img/misra_logo.png";
    public const string PVSLogLogo24x24 = "_content/AtlasUILibrary/img/png/24x24.png";
    public const string PVSLogLogo16x16 = "_content/AtlasUILibrary/img/png/16x16.png";
    public const string CssVariableWorkspacePanelWidth = "--workspace-panel-width";
    public const string CssVariableMarkupPanelWidth = "--markup-panel-width";

    public const int DefaultReportBatchSize = 1000;
    public const int GridSarifBatchTotalPieces = 10;
    public const int GridSarifMinBatchThresholdCount = 1000;

    public const string GrpFileSuitableExtensions = ".txt";
    /// <summary>
    /// Union yields the distinct extensions of both core lists in first-seen order, with code
    /// workspace extensions first. Its default string comparison is case-sensitive, so ".CS" and
    /// ".cs" would both stay.
    /// </summary>
    public static IEnumerable<string> AllWorkspaceExtensions =>
        AtlasConsts.CodeWorkspaceExtensions.Union(AtlasConsts.PVSGridSupportedExtensions);

    /// <summary>
    /// The first ToDictionary keeps every enum value with its possibly null analyzer type. The
    /// Where drops categories with no analyzer, and the second ToDictionary unwraps the nullable,
    /// so lookups miss for those categories.
    /// </summary>
    public static readonly Dictionary<GridCategoryType, WarningAnalyzerType>
        AnalyzerTypeByFilterCategories =
            Enum.GetValues<GridCategoryType>()
                .ToDictionary(
                    x => x,
                    x => x.GetWarningAnalyzerType())
                .Where(x =>
                    x.Value is not null)
                .ToDictionary(
                    x => x.Key,
                    x => x.Value!.Value);

    /// <summary>
    /// All four of these statuses also appear in ViewStatusOptions, which adds Undefined, Reopened
    /// and Conflicted.
    /// </summary>
    public static readonly WarningStatusType[] MarkupStatusOptions =
    {
        WarningStatusType.Confirmed,
        WarningStatusType.Resolved,
        WarningStatusType.FalsePositive,
        WarningStatusType.Wontfix
    };

    public static readonly WarningStatusType[] ViewStatusOptions =
    {
        WarningStatusType.Undefined,
        WarningStatusType.Reopened,
        WarningStatusType.Conflicted,
        WarningStatusType.Confirmed,
        WarningStatusType.Resolved,
        WarningStatusType.FalsePositive,
        WarningStatusType.Wontfix
    };

    /// <summary>
    /// The null entries split the 14 categories into five groups across 18 slots. Any code reading
    /// this array must handle null elements and cannot treat its length as the category count.
    /// </summary>
    public static readonly GridCategoryType?[] ViewCategoryOptions =
    {
        GridCategoryType.General,
        GridCategoryType.ExternalTools,
        null,
        GridCategoryType.GOST,
        GridCategoryType.CWE,
        GridCategoryType.CERT,
        GridCategoryType.OWASP,
        null,
        GridCategoryType.MISRAC2012,
        GridCategoryType.MISRAC2023,
        GridCategoryType.MISRACpp2008,
        GridCategoryType.MISRACpp2023,
        null,
        GridCategoryType.Optimization,
        GridCategoryType.Viva64,
        GridCategoryType.Custom,
        null,
        GridCategoryType.Fails
    };

    /// <summary>
    /// Keys include the leading dot and match regardless of case, so ".CPP" finds Cpp. ".h" maps to
    /// Cpp rather than C. Adding a key that already exists, ignoring case, throws during type
    /// initialization.
    /// </summary>
    public static readonly Dictionary<string, ProgramLanguage> ExtensionMapping = new(StringComparer.OrdinalIgnoreCase)
    {
        { ".c", ProgramLanguage.C },
        { ".cpp", ProgramLanguage.Cpp },
        { ".hpp", ProgramLanguage.Cpp },
        { ".h", ProgramLanguage.Cpp },
        { ".cc", ProgramLanguage.Cpp },
        { ".cxx", ProgramLanguage.Cpp },
        { ".cs", ProgramLanguage.CSharp },
        { ".csx", ProgramLanguage.CSharp },
        { ".razor", ProgramLanguage.CSharp },
        { ".java", ProgramLanguage.Java },
        { ".ts", ProgramLanguage.TypeScript },
        { ".tsx", ProgramLanguage.TypeScript },
        { ".js", ProgramLanguage.JavaScript },
        { ".mjs", ProgramLanguage.JavaScript },
        { ".cjs", ProgramLanguage.JavaScript },
        { ".go", ProgramLanguage.Go },
        { ".kt", ProgramLanguage.Kotlin },
        { ".kts", ProgramLanguage.Kotlin },
        { ".py", ProgramLanguage.Python },
        { ".json", ProgramLanguage.Json },
        { ".csproj", ProgramLanguage.Xml }
    };
}
