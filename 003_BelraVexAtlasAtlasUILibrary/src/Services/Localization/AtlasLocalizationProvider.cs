/*
 * Turns fixed resource keys into display strings for the UI, routing every lookup through one
 * injected AppBaseLocalizer<AtlasLocalization?>. Most members are read-only properties that call
 * Localize with a constant key on each read. Nothing is cached, and the key literal is the only
 * link to the resource entry. A smaller set of methods picks a key from an input: a file path, an
 * enum value or a count. Some of them then put another localized label, or the count, into the
 * fetched template with string.Format. Enum mappers return string.Empty for values their switch
 * does not list, and the count methods choose a key from the last one or two decimal digits.
 */
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Resources;
using BelraVex.Atlas.AtlasUILibrary.Types;
using System;
using System.Linq;

namespace BelraVex.Atlas.AtlasUILibrary.Services.Localization
{
    /// <summary>
    /// Its only state is the localizer reference set in the constructor. Every member reads through
    /// that reference, and none writes anything back, so the same instance answers all the property
    /// and method calls below.
    /// </summary>
    public class AtlasLocalizationProvider
    {
        /// <summary>
        /// The class never uses the AtlasLocalization type argument itself. It only calls Localize,
        /// with or without a culture, and LocalizeForce on this object.
        /// </summary>
        private readonly AppBaseLocalizer<AtlasLocalization?> _localizer;

        /// <summary>
        /// The localizer is stored as given, with no null check. Every member dereferences it, so a
        /// non-null instance is required before any label is read.
        /// </summary>
        public AtlasLocalizationProvider(AppBaseLocalizer<AtlasLocalization?> localizer)
        {
            _localizer = localizer;
        }

        /// <summary>
        /// The order of the tests decides the label. The SARIF check runs first, then the binlog
        /// check, and any path that neither AtlasUtils helper accepts gets the EVBENOR_Studio_Log
        /// label. The three labels come from the same properties other callers read, so changing
        /// one of those keys changes this result too.
        /// </summary>
        public string GetReportTypeName(string? filePath)
        {
            // This runs before the binlog test, so a path that both helpers accept is reported as
            // a SARIF log.
            if (AtlasUtils.IsSarifFile(filePath))
                return Sarif_log;
            if (AtlasUtils.IsBinlogFile(filePath))
                return Binary_log;
            else
                return EVBENOR_Studio_Log;
        }

        /// <summary>
        /// Unlike the properties, this takes the key from the caller instead of a constant. It
        /// passes both the culture and the key unchanged to LocalizeForce, the only call to that
        /// method in this class.
        /// </summary>
        public string GetLocalizationByCulture(System.Globalization.CultureInfo? cultureInfo, string? name)
        {
            return _localizer.LocalizeForce(cultureInfo, name);
        }

        #region Buttons

        /// <summary>
        /// Each button label is fetched again on every read. The key is the property name with an
        /// Atlas_ prefix, the pattern most members through the WarningSeverity group follow. A new
        /// label therefore needs a resource entry under exactly that key.
        /// </summary>
        public string Button_OK => _localizer.Localize("Atlas_Button_OK");

        public string Button_Yes => _localizer.Localize("Atlas_Button_Yes");

        public string Button_No => _localizer.Localize("Atlas_Button_No");

        public string Button_Open => _localizer.Localize("Atlas_Button_Open");

        public string Button_Back => _localizer.Localize("Atlas_Button_Back");

        public string Button_Edit => _localizer.Localize("Atlas_Button_Edit");

        public string Button_Save => _localizer.Localize("Atlas_Button_Save");

        public string Button_Clear => _localizer.Localize("Atlas_Button_Clear");

        public string Button_Close => _localizer.Localize("Atlas_Button_Close");

        public string Button_Cancel => _localizer.Localize("Atlas_Button_Cancel");

        public string Button_Delete => _localizer.Localize("Atlas_Button_Delete");

        public string Button_Continue => _localizer.Localize("Atlas_Button_Continue");

        public string Button_Reset => _localizer.Localize("Atlas_Button_Reset");

        public string Button_Refresh => _localizer.Localize("Atlas_Button_Refresh");

        #endregion

        #region Generic

        /// <summary>
        /// Some of these generic labels are also inputs to composite methods. Workspace is the
        /// argument of two string.Format calls further down, and the three log-type labels are the
        /// possible results of GetReportTypeName.
        /// </summary>
        public string Path => _localizer.Localize("Atlas_Path");

        public string Date => _localizer.Localize("Atlas_Date");

        public string Author => _localizer.Localize("Atlas_Author");

        public string Revision => _localizer.Localize("Atlas_Revision");

        public string Comment => _localizer.Localize("Atlas_Comment");

        public string Exception => _localizer.Localize("Atlas_Exception");

        public string Workspace => _localizer.Localize("Atlas_Workspace");

        public string BasePath => _localizer.Localize("Atlas_BasePath");

        public string SourceTreeRoot => _localizer.Localize("Atlas_SourceTreeRoot");

        public string EVBENOR_Studio_Map => _localizer.Localize("Atlas_EVBENOR_Studio_Map");

        public string EVBENOR_Studio_Log => _localizer.Localize("Atlas_EVBENOR_Studio_Log");

        public string Sarif_log => _localizer.Localize("Atlas_Sarif_log");

        public string Binary_log => _localizer.Localize("Atlas_Binary_log");

        /// <summary>
        /// WarningStatus and WarningSeverity are the general captions. The names of the individual
        /// values live in the WarningStatus_* and WarningSeverity_* groups further down.
        /// </summary>
        public string WarningStatus => _localizer.Localize("Atlas_WarningStatus");

        public string WarningStatus_ChangedTo => _localizer.Localize("Atlas_WarningStatus_ChangedTo");

        public string WarningCategory => _localizer.Localize("Atlas_WarningCategory");

        public string WarningSeverity => _localizer.Localize("Atlas_WarningSeverity");

        public string WarningSeverity_ChangedTo => _localizer.Localize("Atlas_WarningSeverity_ChangedTo");

        #endregion

        #region Dialog

        /// <summary>
        /// A _pN suffix marks consecutive pieces of one message. This class returns each piece on
        /// its own and never joins them, so any text or values that go between the pieces come from
        /// wherever they are assembled.
        /// </summary>
        public string Dialog_ApplyMigrations_p1 => _localizer.Localize("Atlas_Dialog_ApplyMigrations_p1");

        public string Dialog_ApplyMigrations_p2 => _localizer.Localize("Atlas_Dialog_ApplyMigrations_p2");

        public string Dialog_ApplyMigrations_p3 => _localizer.Localize("Atlas_Dialog_ApplyMigrations_p3");

        public string Dialog_CloseConfirm_Save_Message_p1 => _localizer.Localize("Atlas_Dialog_CloseConfirm_Save_Message_p1");

        public string Dialog_CloseConfirm_Save_Message_p2 => _localizer.Localize("Atlas_Dialog_CloseConfirm_Save_Message_p2");

        public string Dialog_CloseConfirm_SaveAs_Message_p1 => _localizer.Localize("Atlas_Dialog_CloseConfirm_SaveAs_Message_p1");

        public string Dialog_CloseConfirm_SaveAs_Message_p2 => _localizer.Localize("Atlas_Dialog_CloseConfirm_SaveAs_Message_p2");

        public string Dialog_CloseConfirm_SaveAs_Message_p3 => _localizer.Localize("Atlas_Dialog_CloseConfirm_SaveAs_Message_p3");

        public string Dialog_OpenEvent_InvalidEVBENORMap_p1 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidEVBENORMap_p1");

        public string Dialog_OpenEvent_InvalidEVBENORMap_p2 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidEVBENORMap_p2");

        public string Dialog_OpenEvent_InvalidWorkspace_p1 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidWorkspace_p1");

        public string Dialog_OpenEvent_InvalidWorkspace_p2 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidWorkspace_p2");

        public string Dialog_OpenEvent_InvalidWorkspace_p3 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidWorkspace_p3");

        /// <summary>
        /// This message has four separate pieces, p1 to p4, each a lookup of its own under the
        /// matching Atlas_ key.
        /// </summary>
        public string Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p1 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p1");

        public string Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p2 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p2");

        public string Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p3 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p3");

        public string Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p4 => _localizer.Localize("Atlas_Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p4");

        public string Dialog_WarningsChanges_EmptyWorkspace => _localizer.Localize("Atlas_Dialog_WarningsChanges_EmptyWorkspace");

        public string Dialog_WarningsChanges_OpenErrorAfterSaving => _localizer.Localize("Atlas_Dialog_WarningsChanges_OpenErrorAfterSaving");

        public string Dialog_WarningsChanges_EmptySourceTreeRoot_p1 => _localizer.Localize("Atlas_Dialog_WarningsChanges_EmptySourceTreeRoot_p1");

        public string Dialog_WarningsChanges_EmptySourceTreeRoot_p2 => _localizer.Localize("Atlas_Dialog_WarningsChanges_EmptySourceTreeRoot_p2");

        public string Dialog_WarningsChanges_IncorrectSourceTreeRoot_p1 => _localizer.Localize("Atlas_Dialog_WarningsChanges_IncorrectSourceTreeRoot_p1");

        public string Dialog_WarningsChanges_IncorrectSourceTreeRoot_p2 => _localizer.Localize("Atlas_Dialog_WarningsChanges_IncorrectSourceTreeRoot_p2");

        public string Dialog_WarningsChanges_IncorrectSourceTreeRoot_p3 => _localizer.Localize("Atlas_Dialog_WarningsChanges_IncorrectSourceTreeRoot_p3");

        public string Dialog_MisraCompliance_UseGrp => _localizer.Localize("Atlas_Dialog_MisraCompliance_UseGrp");

        #endregion

        #region EVBENOR Map

        /// <summary>
        /// The map messages are grouped by operation: creating, migration, cancelling, saving,
        /// loading and updating. Saving, loading and updating each have their own
        /// DbCannotInitialized key, so they are distinct strings even where the wording may match.
        /// </summary>
        public string EVBENORMap_Creating_ActionInfo => _localizer.Localize("Atlas_EVBENORMap_Creating_ActionInfo");

        public string EVBENORMap_Migration_ActionInfo => _localizer.Localize("Atlas_EVBENORMap_Migration_ActionInfo");

        public string EVBENORMap_Cancelling_ActionInfo => _localizer.Localize("Atlas_EVBENORMap_Cancelling_ActionInfo");

        public string EVBENORMap_Saving_ActionInfo => _localizer.Localize("Atlas_EVBENORMap_Saving_ActionInfo");

        public string EVBENORMap_Saving_DbCannotInitialized => _localizer.Localize("Atlas_EVBENORMap_Saving_DbCannotInitialized");

        public string EVBENORMap_Saving_Snack_Successful => _localizer.Localize("Atlas_EVBENORMap_Saving_Snack_Successful");

        public string EVBENORMap_Loading_FileNotFound => _localizer.Localize("Atlas_EVBENORMap_Loading_FileNotFound");

        public string EVBENORMap_Loading_DbCannotInitialized => _localizer.Localize("Atlas_EVBENORMap_Loading_DbCannotInitialized");

        public string EVBENORMap_Loading_Snack_Successful => _localizer.Localize("Atlas_EVBENORMap_Loading_Snack_Successful");

        public string EVBENORMap_Loading_ApplyMigrationsError => _localizer.Localize("Atlas_EVBENORMap_Loading_ApplyMigrationsError");

        /// <summary>
        /// This is a separate key from EVBENORMap_Loading_ApplyMigrationsError. The two are looked
        /// up independently and neither is built from the other.
        /// </summary>
        public string EVBENORMap_Loading_ApplyMigrationsError_NewestVersion => _localizer.Localize("Atlas_EVBENORMap_Loading_ApplyMigrationsError_NewestVersion");

        public string EVBENORMap_Updating_DbCannotInitialized => _localizer.Localize("Atlas_EVBENORMap_Updating_DbCannotInitialized");

        public string EVBENORMap_Updating_FileNotFound => _localizer.Localize("Atlas_EVBENORMap_Updating_FileNotFound");

        public string EVBENORMap_Updating_Snack_Successful => _localizer.Localize("Atlas_EVBENORMap_Updating_Snack_Successful");

        public string EVBENORMap_FileReading_Snack_FileNotFound => _localizer.Localize("Atlas_EVBENORMap_FileReading_Snack_FileNotFound");

        /// <summary>
        /// The FilesNotFound dialog text comes as a title plus three body strings. Each is fetched
        /// separately, and nothing here formats or combines them.
        /// </summary>
        public string EVBENORMap_Saving_Dialog_FilesNotFound_Title => _localizer.Localize("Atlas_EVBENORMap_Saving_Dialog_FilesNotFound_Title");

        public string EVBENORMap_Saving_Dialog_FilesNotFound_Converted => _localizer.Localize("Atlas_EVBENORMap_Saving_Dialog_FilesNotFound_Converted");

        public string EVBENORMap_Saving_Dialog_FilesNotFound_MissingFiles => _localizer.Localize("Atlas_EVBENORMap_Saving_Dialog_FilesNotFound_MissingFiles");

        public string EVBENORMap_Saving_Dialog_FilesNotFound_MissingSTR => _localizer.Localize("Atlas_EVBENORMap_Saving_Dialog_FilesNotFound_MissingSTR");

        #endregion

        #region Evbenor Log

        public string EVBENORLog_Loading_Error => _localizer.Localize("Atlas_EVBENORLog_Loading_Error");

        #endregion

        #region Workspace

        /// <summary>
        /// GetWorkspaceSuccessfulLoadingSnack reads this as a format template and supplies the
        /// localized Workspace label as argument 0.
        /// </summary>
        public string Workspace_Loading_Snack_Successful => _localizer.Localize("Atlas_Workspace_Loading_Snack_Successful");

        #endregion

        #region User Settings

        public string UserSettings_Snack_ReadingError => _localizer.Localize("Atlas_UserSettings_Snack_ReadingError");

        #endregion

        #region Saving

        public string Saving_CantDeleteFile => _localizer.Localize("Atlas_Saving_CantDeleteFile");

        #endregion

        #region Loading

        public string Loading_Cancel_Snack_ActionInfo => _localizer.Localize("Atlas_Loading_Cancel_Snack_ActionInfo");

        public string Loading_File_ActionInfo => _localizer.Localize("Atlas_Loading_File_ActionInfo");

        #endregion

        #region WarningStatus

        /// <summary>
        /// These are the backing strings for GetLocalizedWarningStatusType. A new WarningStatusType
        /// value needs both a property here and an arm in that switch. Without the arm, the value
        /// maps to string.Empty.
        /// </summary>
        public string WarningStatus_Undefined => _localizer.Localize("Atlas_WarningStatus_Undefined");

        public string WarningStatus_Reopened => _localizer.Localize("Atlas_WarningStatus_Reopened");

        public string WarningStatus_Resolved => _localizer.Localize("Atlas_WarningStatus_Resolved");

        public string WarningStatus_Conflicted => _localizer.Localize("Atlas_WarningStatus_Conflicted");

        public string WarningStatus_FalsePositive => _localizer.Localize("Atlas_WarningStatus_FalsePositive");

        public string WarningStatus_Wontfix => _localizer.Localize("Atlas_WarningStatus_Wontfix");

        public string WarningStatus_Confirmed => _localizer.Localize("Atlas_WarningStatus_Confirmed");

        public string WarningStatus_Unmarked => _localizer.Localize("Atlas_WarningStatus_Unmarked");

        #endregion

        #region WarningSeverity

        /// <summary>
        /// These are the backing strings for GetLocalizedWarningSeverityType. The same rule
        /// applies: a new severity value needs a property here and an arm in that switch, or its
        /// label is string.Empty.
        /// </summary>
        public string WarningSeverity_Blocker => _localizer.Localize("Atlas_WarningSeverity_Blocker");

        public string WarningSeverity_Critical => _localizer.Localize("Atlas_WarningSeverity_Critical");

        public string WarningSeverity_Major => _localizer.Localize("Atlas_WarningSeverity_Major");

        public string WarningSeverity_Minor => _localizer.Localize("Atlas_WarningSeverity_Minor");

        public string WarningSeverity_Info => _localizer.Localize("Atlas_WarningSeverity_Info");

        #endregion

        #region Types

        /// <summary>
        /// A null status is looked up under Atlas_WarningStatus_Any, a key with no property of its
        /// own. Each listed enum value returns its matching property. Any other value, such as an
        /// integer cast to the enum, yields string.Empty.
        /// </summary>
        public string GetLocalizedWarningStatusType(WarningStatusType? type)
        {
            if (!type.HasValue)
                return _localizer.Localize("Atlas_WarningStatus_Any");

            // The arms list the eight named statuses in a different order than the properties
            // above. Order has no effect because each arm matches one distinct constant. The
            // discard arm keeps the switch from throwing on an unlisted value.
            return type.Value switch
            {
                WarningStatusType.Undefined => WarningStatus_Undefined,
                WarningStatusType.Reopened => WarningStatus_Reopened,
                WarningStatusType.Confirmed => WarningStatus_Confirmed,
                WarningStatusType.Wontfix => WarningStatus_Wontfix,
                WarningStatusType.FalsePositive => WarningStatus_FalsePositive,
                WarningStatusType.Resolved => WarningStatus_Resolved,
                WarningStatusType.Conflicted => WarningStatus_Conflicted,
                WarningStatusType.Unmarked => WarningStatus_Unmarked,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Only Unmarked is expanded. The result is its own label, then the labels of every status
        /// in AtlasConsts.UnmarkedStatuses joined by ", " inside parentheses. If that collection
        /// held Undefined and Reopened, the output would be "&lt;Unmarked label&gt; (&lt;Undefined
        /// label&gt;, &lt;Reopened label&gt;)". An empty collection gives "&lt;Unmarked label&gt;
        /// ()". Every other status returns exactly what GetLocalizedWarningStatusType returns.
        /// </summary>
        public string GetStatusString(WarningStatusType status)
        {
            if (status.Equals(WarningStatusType.Unmarked))
            {
                string str = GetLocalizedWarningStatusType(status);
                // Each member goes through GetLocalizedWarningStatusType, so a member without a
                // switch arm adds an empty entry between commas. The order of the list follows the
                // order in which the collection enumerates.
                string concatStr = string.Join(", ", AtlasConsts.UnmarkedStatuses.Select(s => GetLocalizedWarningStatusType(s)));
                return String.Concat(str, " (", concatStr, ")");
            }
            return GetLocalizedWarningStatusType(status);
        }

        /// <summary>
        /// The parameter is not nullable, so unlike the status mapper there is no "any" case. The
        /// five named severities map to their properties, and every other value maps to
        /// string.Empty.
        /// </summary>
        public string GetLocalizedWarningSeverityType(WarningSeverityType type)
        {
            return type switch
            {
                WarningSeverityType.Blocker => WarningSeverity_Blocker,
                WarningSeverityType.Critical => WarningSeverity_Critical,
                WarningSeverityType.Major => WarningSeverity_Major,
                WarningSeverityType.Minor => WarningSeverity_Minor,
                WarningSeverityType.Info => WarningSeverity_Info,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// These keys are built inline rather than through properties. Most follow
        /// Atlas_WarningCategory_ plus the enum name. The four MISRA values are the exception: the
        /// key gets an underscore before the year, for example MISRACpp2008 reads
        /// Atlas_WarningCategory_MISRACpp_2008.
        /// </summary>
        public string GetLocalizedWarningCategoryType(GridCategoryType type)
        {
            return type switch
            {
                GridCategoryType.General => _localizer.Localize("Atlas_WarningCategory_General"),
                GridCategoryType.Optimization => _localizer.Localize("Atlas_WarningCategory_Optimization"),
                GridCategoryType.ExternalTools => _localizer.Localize("Atlas_WarningCategory_ExternalTools"),
                GridCategoryType.GOST => _localizer.Localize("Atlas_WarningCategory_GOST"),
                GridCategoryType.CWE => _localizer.Localize("Atlas_WarningCategory_CWE"),
                GridCategoryType.CERT => _localizer.Localize("Atlas_WarningCategory_CERT"),
                GridCategoryType.OWASP => _localizer.Localize("Atlas_WarningCategory_OWASP"),
                GridCategoryType.Viva64 => _localizer.Localize("Atlas_WarningCategory_Viva64"),
                GridCategoryType.MISRACpp2008 => _localizer.Localize("Atlas_WarningCategory_MISRACpp_2008"),
                GridCategoryType.MISRACpp2023 => _localizer.Localize("Atlas_WarningCategory_MISRACpp_2023"),
                GridCategoryType.MISRAC2012 => _localizer.Localize("Atlas_WarningCategory_MISRAC_2012"),
                GridCategoryType.MISRAC2023 => _localizer.Localize("Atlas_WarningCategory_MISRAC_2023"),
                GridCategoryType.Custom => _localizer.Localize("Atlas_WarningCategory_Custom"),
                GridCategoryType.Fails => _localizer.Localize("Atlas_WarningCategory_Fails"),
                _ => string.Empty,
            };
        }

        #endregion

        #region Main App Menu

        /// <summary>
        /// From here to the end of the class, the keys carry no Atlas_ prefix. Each key equals its
        /// property name exactly.
        /// </summary>
        public string App_Menu_Edit => _localizer.Localize("App_Menu_Edit");

        public string App_Menu_Edit_Copy => _localizer.Localize("App_Menu_Edit_Copy");

        public string App_Menu_Edit_Cut => _localizer.Localize("App_Menu_Edit_Cut");

        public string App_Menu_Edit_Paste => _localizer.Localize("App_Menu_Edit_Paste");

        public string App_Menu_File => _localizer.Localize("App_Menu_File");

        public string App_Menu_File_Exit => _localizer.Localize("App_Menu_File_Exit");

        #endregion

        #region Appbar Tabs

        public string Appbar_Tab_Report => _localizer.Localize("Appbar_Tab_Report");

        public string Appbar_Tab_Statistics => _localizer.Localize("Appbar_Tab_Statistics");

        public string Appbar_Tab_MarkupHistory => _localizer.Localize("Appbar_Tab_MarkupHistory");

        public string Appbar_Tab_Settings => _localizer.Localize("Appbar_Tab_Settings");

        #endregion

        #region WorkspacePanel

        public string WorkspacePanel_Header => _localizer.Localize("WorkspacePanel_Header");

        public string WorkspacePanel_Search => _localizer.Localize("WorkspacePanel_Search");

        public string WorkspacePanel_OpenWorkspace => _localizer.Localize("WorkspacePanel_OpenWorkspace");

        public string WorkspacePanel_EVBENORMapHasNoWorkspace => _localizer.Localize("WorkspacePanel_EVBENORMapHasNoWorkspace");

        public string WorkspacePanel_Dialog_InvalidPath_p1 => _localizer.Localize("WorkspacePanel_Dialog_InvalidPath_p1");

        public string WorkspacePanel_Dialog_InvalidPath_p2 => _localizer.Localize("WorkspacePanel_Dialog_InvalidPath_p2");

        /// <summary>
        /// This uses Workspace_Loading_Snack_Successful as the format string and the localized
        /// Workspace label as argument 0, looking up both on each call. If the template contained a
        /// placeholder index above {0}, string.Format would throw FormatException.
        /// </summary>
        public string GetWorkspaceSuccessfulLoadingSnack() => string.Format(Workspace_Loading_Snack_Successful, Workspace);

        #endregion

        #region MarkupPanel

        public string MarkupPanel_Header => _localizer.Localize("MarkupPanel_Header");

        public string MarkupPanel_EnterTheComment => _localizer.Localize("MarkupPanel_EnterTheComment");

        public string MarkupPanel_WarningNotSelected => _localizer.Localize("MarkupPanel_WarningNotSelected");

        public string MarkupPanel_EditInDialog => _localizer.Localize("MarkupPanel_EditInDialog");

        public string MarkupPanel_OpenInDialog => _localizer.Localize("MarkupPanel_OpenInDialog");

        public string MarkupPanel_Comment_Edited => _localizer.Localize("MarkupPanel_Comment_Edited");

        #endregion

        #region ReportTab

        public string ReportTab_ReportPath => _localizer.Localize("ReportTab_ReportPath");

        public string ReportTab_Editor_ReadOnlyHint => _localizer.Localize("ReportTab_Editor_ReadOnlyHint");

        public string ReportTab_GridColumn_Code => _localizer.Localize("ReportTab_GridColumn_Code");

        public string ReportTab_GridColumn_Code_Tooltip => _localizer.Localize("ReportTab_GridColumn_Code_Tooltip");

        public string ReportTab_GridColumn_File => _localizer.Localize("ReportTab_GridColumn_File");

        public string ReportTab_GridColumn_ID => _localizer.Localize("ReportTab_GridColumn_ID");

        public string ReportTab_GridColumn_Line => _localizer.Localize("ReportTab_GridColumn_Line");

        public string ReportTab_GridColumn_Message => _localizer.Localize("ReportTab_GridColumn_Message");

        public string ReportTab_GridColumn_Project => _localizer.Localize("ReportTab_GridColumn_Project");

        public string ReportTab_GridColumn_SAST => _localizer.Localize("ReportTab_GridColumn_SAST");

        public string ReportTab_GridQuickFilters => _localizer.Localize("ReportTab_GridQuickFilters");

        public string ReportTab_GridNextMessage => _localizer.Localize("ReportTab_GridNextMessage");

        public string ReportTab_GridPrevMessage => _localizer.Localize("ReportTab_GridPrevMessage");

        public string ReportTab_GridFilter_ClearAllFilters => _localizer.Localize("ReportTab_GridFilter_ClearAllFilters");

        public string ReportTab_GridFilter_InvertTooltip => _localizer.Localize("ReportTab_GridFilter_InvertTooltip");

        public string ReportTab_Grid_LogHasNoWarnings => _localizer.Localize("ReportTab_Grid_LogHasNoWarnings");

        public string ReportTab_Grid_FiltersHasNoWarnings => _localizer.Localize("ReportTab_Grid_FiltersHasNoWarnings");

        public string ReportTab_CodeEditor_InitializationError => _localizer.Localize("ReportTab_CodeEditor_InitializationError");

        public string ReportTab_CodeEditor_Tabs_Menu_CloseAllTabs => _localizer.Localize("ReportTab_CodeEditor_Tabs_Menu_CloseAllTabs");

        public string ReportTab_CodeEditor_Tabs_Menu_CloseOtherTabs => _localizer.Localize("ReportTab_CodeEditor_Tabs_Menu_CloseOtherTabs");

        public string ReportTab_CodeEditor_Tabs_Docs_FindError => _localizer.Localize("ReportTab_CodeEditor_Tabs_Docs_FindError");

        public string ReportTab_CodeEditor_Tabs_Docs_OnlineDocs => _localizer.Localize("ReportTab_CodeEditor_Tabs_Docs_OnlineDocs");

        public string ReportTab_Menu_ShowColumns => _localizer.Localize("ReportTab_Menu_ShowColumns");

        public string ReportTab_Menu_ShowFullPaths => _localizer.Localize("ReportTab_Menu_ShowFullPaths");

        /// <summary>
        /// The ChangeStatus menu entry is split into two pieces, p1 and p2, returned separately
        /// like the other _pN strings.
        /// </summary>
        public string ReportTab_Menu_ChangeStatus_p1 => _localizer.Localize("ReportTab_Menu_ChangeStatus_p1");

        public string ReportTab_Menu_ChangeStatus_p2 => _localizer.Localize("ReportTab_Menu_ChangeStatus_p2");

        public string ReportTab_Menu_Copy => _localizer.Localize("ReportTab_Menu_Copy");

        public string ReportTab_Menu_CopyLink => _localizer.Localize("ReportTab_Menu_CopyLink");

        public string ReportTab_Menu_FavoriteAdd => _localizer.Localize("ReportTab_Menu_FavoriteAdd");

        public string ReportTab_Menu_FavoriteRemove => _localizer.Localize("ReportTab_Menu_FavoriteRemove");

        /// <summary>
        /// The MarkMessages entry is likewise split into p1 and p2. MarkMessagesByCode below is a
        /// single, separate key.
        /// </summary>
        public string ReportTab_Menu_MarkMessages_p1 => _localizer.Localize("ReportTab_Menu_MarkMessages_p1");

        public string ReportTab_Menu_MarkMessages_p2 => _localizer.Localize("ReportTab_Menu_MarkMessages_p2");

        public string ReportTab_Menu_MarkMessagesByCode => _localizer.Localize("ReportTab_Menu_MarkMessagesByCode");

        public string ReportTab_Dialog_EditorFile_InvalidSaving => _localizer.Localize("ReportTab_Dialog_EditorFile_InvalidSaving");

        public string ReportTab_Grid_Dialog_OpenFile_EmptySourceTreeRoot_p1 => _localizer.Localize("ReportTab_Grid_Dialog_OpenFile_EmptySourceTreeRoot_p1");

        public string ReportTab_Grid_Dialog_OpenFile_EmptySourceTreeRoot_p2 => _localizer.Localize("ReportTab_Grid_Dialog_OpenFile_EmptySourceTreeRoot_p2");

        public string ReportTab_Grid_Dialog_OpenFile_EmptySourceTreeRoot_p3 => _localizer.Localize("ReportTab_Grid_Dialog_OpenFile_EmptySourceTreeRoot_p3");

        public string ReportTab_Grid_Dialog_OpenFile_IncorrectSourceTreeRoot_p1 => _localizer.Localize("ReportTab_Grid_Dialog_OpenFile_IncorrectSourceTreeRoot_p1");

        public string ReportTab_Grid_Dialog_OpenFile_IncorrectSourceTreeRoot_p2 => _localizer.Localize("ReportTab_Grid_Dialog_OpenFile_IncorrectSourceTreeRoot_p2");

        public string ReportTab_Grid_Dialog_ChangeStatus_NoComment => _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_NoComment");

        /// <summary>
        /// The Header pieces p1, p2 and p3 are separate lookups. GetLocalizedWarningsStringByCount
        /// also reads the _One and _Many keys of p2 directly, with a culture, along with _One2 and
        /// _Many2, which have no properties here.
        /// </summary>
        public string ReportTab_Grid_Dialog_ChangeStatus_Header_p1 => _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p1");

        public string ReportTab_Grid_Dialog_ChangeStatus_Header_p2_One => _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p2_One");

        public string ReportTab_Grid_Dialog_ChangeStatus_Header_p2_Many => _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p2_Many");

        public string ReportTab_Grid_Dialog_ChangeStatus_Header_p3_Path => _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p3_Path");

        public string ReportTab_Grid_Dialog_ChangeStatus_Header_p3_Code => _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p3_Code");

        /// <summary>
        /// The _Snack_ strings here are independent lookups. None of them is formatted inside this
        /// class.
        /// </summary>
        public string ReportTab_FileSaving_Snack_Successful => _localizer.Localize("ReportTab_FileSaving_Snack_Successful");

        public string ReportTab_Snack_Copied => _localizer.Localize("ReportTab_Snack_Copied");

        public string ReportTab_Grid_Snack_LineNotFound => _localizer.Localize("ReportTab_Grid_Snack_LineNotFound");

        public string ReportTab_Grid_Snack_FileOpenError => _localizer.Localize("ReportTab_Grid_Snack_FileOpenError");

        /// <summary>
        /// The four CSV strings belong to the grid export. No method here formats them, so any
        /// placeholders in them are filled wherever they are used.
        /// </summary>
        public string ReportTab_Grid_CSV_Save => _localizer.Localize("ReportTab_Grid_CSV_Save");

        public string ReportTab_Grid_CSV_Error => _localizer.Localize("ReportTab_Grid_CSV_Error");

        public string ReportTab_Grid_CSV_Snack_Successful => _localizer.Localize("ReportTab_Grid_CSV_Snack_Successful");

        public string ReportTab_Grid_CSV_Saving_ActionInfo => _localizer.Localize("ReportTab_Grid_CSV_Saving_ActionInfo");

        /// <summary>
        /// These are the endings 11 through 14. Although their last digit is 1 to 4, they take the
        /// same form as endings 5 to 9 and 0. GetLocalizedWarningsStringByCount tests value % 100
        /// against this set before it looks at the last digit.
        /// </summary>
        private static readonly System.Collections.Generic.IEnumerable<int> _exceptionsLikeEndsWith5to0 = new int[] { 11, 12, 13, 14 };

        /// <summary>
        /// This picks one of four keys for the word that follows a warning count, passing
        /// cultureInfo through unchanged (null by default). The branch order matters: exactly 1
        /// first, then endings 11 to 14, then last digit 1, then last digit 2 to 4, and Many2
        /// otherwise. Traces: 1 gives _One; 21 has last digit 1 and ending 21 is not in the set, so
        /// _One2; 112 has ending 12, so _Many2; 23 gives _Many; 5, 10 and 0 give _Many2.
        /// </summary>
        public string GetLocalizedWarningsStringByCount(int value, System.Globalization.CultureInfo? cultureInfo = null)
        {
            // Exactly 1 uses the plain _One key. That is a different entry from _One2, which
            // serves 21, 31, 101 and similar counts.
            if (value.Equals(1))
                return _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p2_One", cultureInfo);

            // The C# remainder keeps the sign of the dividend. A negative count such as -21
            // therefore yields -1 and -21, matches none of the branches and ends at _Many2.
            int lastNumber = value % 10;
            int twoLastNumbers = value % 100;

            // This check must come before the last-digit checks. Otherwise 11 would reach the
            // _One2 branch and 12 to 14 would reach the _Many branch.
            if (_exceptionsLikeEndsWith5to0.Contains(twoLastNumbers)) // 11-14
                return _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p2_Many2", cultureInfo);

            if (lastNumber.Equals(1))
                return _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p2_One2", cultureInfo);
            // Counts such as 2, 3, 4, 22 and 104 land here. Endings 12 to 14 never reach this
            // point because the set check above has already returned.
            if (lastNumber >= 2 && lastNumber <= 4)
                return _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p2_Many", cultureInfo);

            return _localizer.Localize("ReportTab_Grid_Dialog_ChangeStatus_Header_p2_Many2", cultureInfo);
        }

        /// <summary>
        /// This builds the success notice after a status change, with no culture argument. Only two
        /// keys serve counts other than 1, and the count is passed to string.Format as argument 0.
        /// The text for exactly 1 is returned unformatted. Traces: 1 gives Snack_Successful_One; 21
        /// or 101 gives _Many with that number; 11 or 111 gives _Many2; 2, 5 and 12 give _Many2.
        /// </summary>
        public string GetLocalizedSuccessfulChangingWarningsByCount(int value)
        {
            if (value.Equals(1))
                return _localizer.Localize("ReportTab_StatusChanging_Snack_Successful_One");

            int lastNumber = value % 10;
            int twoLastNumbers = value % 100;

            // Ending 11 is excluded so that 11, 111 and 211 fall through to _Many2. Endings 12 to
            // 14 need no test here because their last digit is not 1.
            if (lastNumber.Equals(1) && !twoLastNumbers.Equals(11))
                return string.Format(_localizer.Localize("ReportTab_StatusChanging_Snack_Successful_Many"), value);

            return string.Format(_localizer.Localize("ReportTab_StatusChanging_Snack_Successful_Many2"), value);
        }

        /// <summary>
        /// Only WithSourceFiles formats its template, inserting the localized Workspace label as
        /// argument 0. The other two options return the fetched text as is, and any unlisted option
        /// yields string.Empty.
        /// </summary>
        public string GetLocalizedGridSaveOption(GridSaveOption option)
        {
            return option switch
            {
                GridSaveOption.JustSave => _localizer.Localize("ReportTab_GridSaveChanges"),
                GridSaveOption.WithSourceFiles => string.Format(_localizer.Localize("ReportTab_GridSaveWithSourceFiles"), Workspace),
                GridSaveOption.JustWarnings => _localizer.Localize("ReportTab_GridSaveOnlyWarnings"),
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Not every key suffix matches the enum name. FilterMessages reads
        /// ReportTab_GridFilter_Warning, and FilterDefaultOrder reads ReportTab_GridFilter_ID. Any
        /// value not listed yields string.Empty.
        /// </summary>
        public string GetLocalizedGridFilterType(GridFilterType type)
        {
            return type switch
            {
                GridFilterType.FilterCodes => _localizer.Localize("ReportTab_GridFilter_Code"),
                GridFilterType.FilterFiles => _localizer.Localize("ReportTab_GridFilter_File"),
                GridFilterType.FilterMessages => _localizer.Localize("ReportTab_GridFilter_Warning"),
                GridFilterType.FilterProjects => _localizer.Localize("ReportTab_GridFilter_Project"),
                GridFilterType.FilterSAST => _localizer.Localize("ReportTab_GridFilter_SAST"),
                GridFilterType.FilterDefaultOrder => _localizer.Localize("ReportTab_GridFilter_ID"),
                _ => string.Empty,
            };
        }

        #endregion

        #region StatisticsTab

        public string StatisticsTab_Header => _localizer.Localize("StatisticsTab_Header");

        public string StatisticsTab_TableHeader_MarkedUp => _localizer.Localize("StatisticsTab_TableHeader_MarkedUp");

        public string StatisticsTab_TableHeader_MarkupReports => _localizer.Localize("StatisticsTab_TableHeader_MarkupReports");

        public string StatisticsTab_TableHeader_NeedsMarkup => _localizer.Localize("StatisticsTab_TableHeader_NeedsMarkup");

        public string StatisticsTab_TableHeader_Processed => _localizer.Localize("StatisticsTab_TableHeader_Processed");

        public string StatisticsTab_TableHeader_QualityMetrics => _localizer.Localize("StatisticsTab_TableHeader_QualityMetrics");

        public string StatisticsTab_TableHeader_WaitFix => _localizer.Localize("StatisticsTab_TableHeader_WaitFix");

        public string StatisticsTab_EVBENOR_Studio_Version_Unknown => _localizer.Localize("StatisticsTab_EVBENOR_Studio_Version_Unknown");

        public string StatisticsTab_Save_HtmlReport_Tooltip => _localizer.Localize("StatisticsTab_Save_HtmlReport_Tooltip");

        public string StatisticsTab_Save_HtmlReport_Saving_ActionInfo => _localizer.Localize("StatisticsTab_Save_HtmlReport_Saving_ActionInfo");

        public string StatisticsTab_Save_HtmlReport_MISRA_Tooltip => _localizer.Localize("StatisticsTab_Save_HtmlReport_MISRA_Tooltip");

        #endregion

        #region StatisticsTab -> WReport

        /// <summary>
        /// Each WReport string is a fresh lookup under its own name. Page_p1 and Page_p2 are two
        /// pieces returned separately, and nothing here joins them or puts page numbers into them.
        /// </summary>
        public string StatisticsTab_WReport_Header => _localizer.Localize("StatisticsTab_WReport_Header");

        public string StatisticsTab_WReport_Header_CompanyName => _localizer.Localize("StatisticsTab_WReport_Header_CompanyName");

        public string StatisticsTab_WReport_Contents => _localizer.Localize("StatisticsTab_WReport_Contents");

        public string StatisticsTab_WReport_Warnings => _localizer.Localize("StatisticsTab_WReport_Warnings");

        public string StatisticsTab_WReport_Statuses => _localizer.Localize("StatisticsTab_WReport_Statuses");

        public string StatisticsTab_WReport_CreationDate => _localizer.Localize("StatisticsTab_WReport_CreationDate");

        public string StatisticsTab_WReport_Version_EVBENORStudio => _localizer.Localize("StatisticsTab_WReport_Version_EVBENORStudio");

        public string StatisticsTab_WReport_Version_Viewer => _localizer.Localize("StatisticsTab_WReport_Version_Viewer");

        public string StatisticsTab_WReport_WarningsNumber => _localizer.Localize("StatisticsTab_WReport_WarningsNumber");

        public string StatisticsTab_WReport_Table_Warning => _localizer.Localize("StatisticsTab_WReport_Table_Warning");

        public string StatisticsTab_WReport_Table_NoCodeFragment => _localizer.Localize("StatisticsTab_WReport_Table_NoCodeFragment");

        public string StatisticsTab_WReport_Page_p1 => _localizer.Localize("StatisticsTab_WReport_Page_p1");

        public string StatisticsTab_WReport_Page_p2 => _localizer.Localize("StatisticsTab_WReport_Page_p2");

        public string StatisticsTab_WReport_Snack_Successful => _localizer.Localize("StatisticsTab_WReport_Snack_Successful");

        public string StatisticsTab_WReport_Snack_Successful_OpenFolder => _localizer.Localize("StatisticsTab_WReport_Snack_Successful_OpenFolder");

        #endregion

        #region MarkupHistoryTab

        /// <summary>
        /// These are plain lookups like the rest. The two Show* keys are separate strings for
        /// status and severity changes.
        /// </summary>
        public string MarkupHistoryTab_Search_Placeholder => _localizer.Localize("MarkupHistoryTab_Search_Placeholder");

        public string MarkupHistoryTab_ShowStatusChanges => _localizer.Localize("MarkupHistoryTab_ShowStatusChanges");

        public string MarkupHistoryTab_ShowSeverityChanges => _localizer.Localize("MarkupHistoryTab_ShowSeverityChanges");

        #endregion

        #region SettingsTab

        public string SettingsTab_AppDataPath => _localizer.Localize("SettingsTab_AppDataPath");

        public string SettingsTab_UserName => _localizer.Localize("SettingsTab_UserName");

        public string SettingsTab_Theme => _localizer.Localize("SettingsTab_Theme");

        public string SettingsTab_Language => _localizer.Localize("SettingsTab_Language");

        public string SettingsTab_BasePath_Info => _localizer.Localize("SettingsTab_BasePath_Info");

        public string SettingsTab_SourceTreeRoot_Info => _localizer.Localize("SettingsTab_SourceTreeRoot_Info");

        /// <summary>
        /// The workspace-as-source-tree-root text is split into p1 and p2, which are fetched and
        /// returned separately.
        /// </summary>
        public string SettingsTab_WorkspaceAsSourceTreeRoot_p1 => _localizer.Localize("SettingsTab_WorkspaceAsSourceTreeRoot_p1");

        public string SettingsTab_WorkspaceAsSourceTreeRoot_p2 => _localizer.Localize("SettingsTab_WorkspaceAsSourceTreeRoot_p2");

        /// <summary>
        /// System maps to the key SettingsTab_Theme_SystemPreference, not SettingsTab_Theme_System.
        /// Light and Dark match their names, and any other value yields string.Empty.
        /// </summary>
        public string GetLocalizedAppThemeType(AppThemeType type)
        {
            return type switch
            {
                AppThemeType.System => _localizer.Localize("SettingsTab_Theme_SystemPreference"),
                AppThemeType.Light => _localizer.Localize("SettingsTab_Theme_Light"),
                AppThemeType.Dark => _localizer.Localize("SettingsTab_Theme_Dark"),
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Only Ru and En have arms, and any other AppLanguageType value returns string.Empty.
        /// Supporting another value needs both an arm here and a resource entry under the key this
        /// method would look up.
        /// </summary>
        public string GetLocalizedAppLanguageType(AppLanguageType type)
        {
            return type switch
            {
                AppLanguageType.Ru => _localizer.Localize("SettingsTab_Language_Ru"),
                AppLanguageType.En => _localizer.Localize("SettingsTab_Language_En"),
                _ => string.Empty,
            };
        }

        #endregion
    }
}
