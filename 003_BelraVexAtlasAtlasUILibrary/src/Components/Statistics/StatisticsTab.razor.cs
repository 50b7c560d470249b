/*
 * Renders a statistics table that counts analyzer warnings per grid category and per warning
 * status, and offers per-category buttons that save HTML, CSV, SARIF and MISRA compliance reports.
 * Warnings arrive through the cascaded WarningsManager. OnWarningsReplaced regroups them into
 * warningsByCategory, which every render reads to produce one row per category present. Clicking a
 * count chip opens the report view filtered by category and status. Each save handler asks for a
 * path, shows the app loading circle with a new cancellation source, runs the matching creator,
 * then hands the file to the download provider and shows a snackbar. The MISRA flow spans two
 * calls that share the category field, because a file picker may sit between choosing the category
 * and building the report.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasUILibrary.Components.Statistics;

/// <summary>
/// The component is built in code rather than markup, and implements IDisposable so it can detach
/// from the user and warnings events it subscribes to in OnInitialized.
/// </summary>
public class StatisticsTab : SmartRenderSetParameters, IDisposable
{
    /// <summary>
    /// SVG path markup passed as the Icon of the HTML, CSV and SARIF save buttons.
    /// </summary>
    private const string ReportIcon = "<path d=\"M12.96 9.12h5.28l-5.28-5.28v5.28zM6.24 2.4h7.68l5.76 5.76v11.52c0 1.060-0.86 1.92-1.92 1.92v0h-11.52c-1.066 0-1.92-0.864-1.92-1.92v-15.36c0-1.066 0.854-1.92 1.92-1.92zM14.88 17.76v-1.92h-8.64v1.92h8.64zM17.76 13.92v-1.92h-11.52v1.92h11.52z\"/>";

    /// <summary>
    /// SVG markup used as the Icon of the MISRA report button, which appears only for the four
    /// MISRA categories.
    /// </summary>
    private const string MisraIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 1L3 5v6c0 5.55 3.84 10.74 9 12 5.16-1.26 9-6.45 9-12V5l-9-4z\"/>";

    /// <summary>
    /// Passed to the markup report creator together with the report state container.
    /// </summary>
    [CascadingParameter]
    public IWorkspaceContainer WorkspaceContainer { get; set; }

    /// <summary>
    /// Supplies the report file path that enables the HTML button, opens the filtered report view
    /// and toggles the app-wide loading circle.
    /// </summary>
    [CascadingParameter]
    public IReportStateContainer ReportStateContainer { get; set; }

    /// <summary>
    /// Source of the WarningsUpdated and WarningsReplaced events; it must already be cascaded when
    /// OnInitialized runs, because the handlers are attached there.
    /// </summary>
    [CascadingParameter]
    public WarningsManager WarningsManager { get; set; }

    [Inject]
    private IFileDownloadPathProvider fileDownloadPathProvider { get; set; }

    [Inject]
    private IFileDownloadProvider fileDownloadProvider { get; set; }

    [Inject]
    private AtlasLocalizationProvider localizer { get; set; }

    [Inject]
    private IUserContainer userContainer { get; set; }

    /// <summary>
    /// Opens the saved file or its folder from the desktop snackbar buttons.
    /// </summary>
    [Inject]
    private IOSInteractiveProvider osInteractiveProvider { get; set; }

    [Inject]
    private MisraComplianceReportCreator misraComplianceReportCreator { get; set; }

    [Inject]
    private MarkupReportCreator markupReportCreator { get; set; }

    [Inject]
    private SarifReportCreator sarifReportCreator { get; set; }

    /// <summary>
    /// Its Create returns a (saved, exception) pair, which the CSV handler inspects.
    /// </summary>
    [Inject]
    private ICSVReportCreator csvReportCreator { get; set; }

    [Inject]
    private AtlasDialogService dialogService { get; set; }

    [Inject]
    private AtlasSnackbar snackbar { get; set; }

    /// <summary>
    /// Extra CSS classes that GetContainerClass appends after the fixed pa-2 class.
    /// </summary>
    [Parameter]
    public string ContainerClass { get; set; }

    /// <summary>
    /// Categories that may get a row: the non-null values of UIConsts.ViewCategoryOptions,
    /// materialized once per instance so OnWarningsReplaced does not re-enumerate the source for
    /// each pair.
    /// </summary>
    private readonly IEnumerable<GridCategoryType> _allowedCategories = UIConsts.ViewCategoryOptions
        .Where(c => c != null).Select(c => c!.Value).ToList();

    /// <summary>
    /// Warnings grouped per category and rebuilt only in OnWarningsReplaced; a category with no
    /// matching warnings has no key and therefore no table row. The same lists are handed to the
    /// report creators.
    /// </summary>
    private Dictionary<GridCategoryType, List<AtlasWarning>> warningsByCategory = new();

    /// <summary>
    /// Renders one status count for one category: a clickable chip when the count is positive,
    /// plain text 0 otherwise. The red flag only switches the chip colour to Error. The indexer
    /// finds its key because BuildCountCell is only called with keys taken from warningsByCategory.
    /// </summary>
    private RenderFragment<(GridCategoryType category, WarningStatusType status, bool red)> AnalyticsInfoFragment => tuple =>
        builder =>
        {
            builder.OpenComponent<EmptyContainer>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(containerBuilder =>
            {
                // Counting happens on each render, so a re-render from WarningsUpdated recomputes
                // counts from the current Status values without regrouping.
                var count = warningsByCategory[tuple.category].Count(r => r.Status.Equals(tuple.status));
                if (count > 0)
                {
                    containerBuilder.OpenComponent<MudChip<string>>(0);
                    // The click opens the report view filtered by this category and status.
                    containerBuilder.AddComponentParameter(1, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClickSelectCategory(tuple.category, tuple.status)));
                    containerBuilder.AddComponentParameter(2, "Class", "px-3");
                    containerBuilder.AddComponentParameter(3, "Variant", Variant.Outlined);
                    containerBuilder.AddComponentParameter(4, "Color", (tuple.red ? Color.Error : Color.Default));
                    containerBuilder.AddComponentParameter(5, "Text", count.ToString());
                    containerBuilder.AddComponentParameter(6, "Size", Size.Small);
                    containerBuilder.CloseComponent();
                }
                else
                {
                    // Sequence numbers continue from 7 so the chip branch and the text branch keep
                    // distinct positions in the render diff.
                    containerBuilder.OpenComponent<MudText>(7);
                    containerBuilder.AddComponentParameter(8, "Color", Color.Inherit);
                    containerBuilder.AddComponentParameter(9, "Typo", Typo.inherit);
                    containerBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, count)));
                    containerBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        };

    /// <summary>
    /// Snackbar body for desktop saves: the message above a row of buttons. With openButton set,
    /// the row offers both Open file and Open folder; otherwise it offers only a full-width Open
    /// folder button.
    /// </summary>
    private RenderFragment<(string message, string filePath, bool openButton)> SuccessReportSavingSnack => tuple => builder =>
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 1);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.AddContent(0, tuple.message);
            stackBuilder.OpenComponent<MudStack>(1);
            stackBuilder.AddComponentParameter(2, "Row", true);
            stackBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                if (tuple.openButton)
                {
                    BuildSnackButton(rowBuilder, localizer.Button_Open,
                        () => osInteractiveProvider.OpenFile(tuple.filePath), false);
                    BuildSnackButton(rowBuilder, localizer.StatisticsTab_WReport_Snack_Successful_OpenFolder,
                        () => osInteractiveProvider.OpenFolder(tuple.filePath), false);
                }
                else
                {
                    BuildSnackButton(rowBuilder, localizer.StatisticsTab_WReport_Snack_Successful_OpenFolder,
                        () => osInteractiveProvider.OpenFolder(tuple.filePath), true);
                }
            }));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Filled by AddComponentReferenceCapture during render and null until the first render, which
    /// OnClickSaveMisraReport checks before opening the picker.
    /// </summary>
    MudFileUpload<IBrowserFile> fileUpload;

    /// <summary>
    /// MISRA category stored by OnClickSaveMisraReport and read later by DownloadMisraReport, which
    /// may be reached from the file picker's FilesChanged callback, where no category argument is
    /// available.
    /// </summary>
    GridCategoryType category;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", GetContainerClass());
        builder.AddComponentParameter(2, "Style", "overflow: hidden");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<MudSimpleTable>(0);
            stackBuilder.AddComponentParameter(1, "Class", "statistics-table");
            stackBuilder.AddAttribute(2, "ChildContent", (RenderFragment)BuildStatisticsTable);
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        // The upload sits outside the table. OnClickSaveMisraReport opens its picker, and a chosen
        // file flows through FilesChanged straight into DownloadMisraReport.
        builder.OpenComponent<MudFileUpload<IBrowserFile>>(4);
        builder.AddComponentParameter(5, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, DownloadMisraReport));
        builder.AddComponentParameter(6, "Accept", UIConsts.GrpFileSuitableExtensions);
        builder.AddComponentReferenceCapture(7, value => fileUpload = (MudFileUpload<IBrowserFile>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a two-row header and then one row per category. In the first row, NeedsMarkup spans
    /// Undefined, Reopened and Conflicted, WaitFix covers Confirmed, Processed spans Resolved,
    /// FalsePositive and Wontfix, and QualityMetrics spans the two percent columns. The second
    /// header row and the BuildCountCell calls must keep this column order.
    /// </summary>
    private void BuildStatisticsTable(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "thead");
        builder.OpenElement(1, "tr");
        builder.AddAttribute(2, "class", "statistics-main-header-row");
        BuildHeaderCell(builder, localizer.WarningCategory);
        BuildHeaderCell(builder, localizer.StatisticsTab_TableHeader_NeedsMarkup, colspan: "3");
        BuildHeaderCell(builder, localizer.StatisticsTab_TableHeader_WaitFix, colspan: "1", style: "width: 1%");
        BuildHeaderCell(builder, localizer.StatisticsTab_TableHeader_Processed, colspan: "3");
        BuildHeaderCell(builder, localizer.StatisticsTab_TableHeader_QualityMetrics, colspan: "2");
        BuildHeaderCell(builder, localizer.StatisticsTab_TableHeader_MarkupReports, style: "width: 1%");
        builder.CloseElement();
        builder.CloseElement();

        // The status header row goes inside tbody, ahead of the data rows.
        builder.OpenElement(3, "tbody");
        builder.OpenElement(4, "tr");
        builder.AddAttribute(5, "class", "statistics-header-row");
        BuildHeaderCell(builder, null, cssClass: "group-starting group-ending");
        BuildHeaderCell(builder, localizer.GetLocalizedWarningStatusType(WarningStatusType.Undefined));
        BuildHeaderCell(builder, localizer.GetLocalizedWarningStatusType(WarningStatusType.Reopened));
        BuildHeaderCell(builder, localizer.GetLocalizedWarningStatusType(WarningStatusType.Conflicted), cssClass: "group-ending");
        BuildHeaderCell(builder, localizer.GetLocalizedWarningStatusType(WarningStatusType.Confirmed), cssClass: "group-ending");
        BuildHeaderCell(builder, localizer.GetLocalizedWarningStatusType(WarningStatusType.Resolved));
        BuildHeaderCell(builder, localizer.GetLocalizedWarningStatusType(WarningStatusType.FalsePositive));
        BuildHeaderCell(builder, localizer.GetLocalizedWarningStatusType(WarningStatusType.Wontfix), cssClass: "group-ending");
        BuildHeaderCell(builder, localizer.StatisticsTab_TableHeader_MarkedUp);
        BuildHeaderCell(builder, localizer.StatisticsTab_TableHeader_Processed, cssClass: "group-ending");
        BuildHeaderCell(builder, null, cssClass: "group-ending");
        builder.CloseElement();

        // Rows appear only for categories that received at least one warning in the last
        // OnWarningsReplaced.
        foreach (var pair in warningsByCategory)
        {
            builder.OpenElement(6, "tr");

            builder.OpenComponent<MudTd>(7);
            builder.AddComponentParameter(8, "Class", "bold-text group-starting group-ending");
            builder.AddAttribute(9, "ChildContent",
                (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, localizer.GetLocalizedWarningCategoryType(pair.Key))));
            builder.CloseComponent();

            // The four columns under NeedsMarkup and WaitFix pass red = true, so nonzero counts
            // there show in the error colour; the last three columns use the default colour.
            BuildCountCell(builder, pair.Key, WarningStatusType.Undefined, true, "text-align-center");
            BuildCountCell(builder, pair.Key, WarningStatusType.Reopened, true, "text-align-center");
            BuildCountCell(builder, pair.Key, WarningStatusType.Conflicted, true, "text-align-center group-ending");
            BuildCountCell(builder, pair.Key, WarningStatusType.Confirmed, true, "text-align-center group-ending");
            BuildCountCell(builder, pair.Key, WarningStatusType.Resolved, false, "text-align-center");
            BuildCountCell(builder, pair.Key, WarningStatusType.FalsePositive, false, "text-align-center");
            BuildCountCell(builder, pair.Key, WarningStatusType.Wontfix, false, "text-align-center group-ending");

            // Values are rounded to one decimal before BuildPercentCell compares them with 100, so
            // 99.96 becomes 100 and shows as success, while 99.94 becomes 99.9 and shows as error.
            BuildPercentCell(builder, Math.Round(pair.Value.GetMarkedUpPercent(), 1), "text-align-center");
            BuildPercentCell(builder, Math.Round(pair.Value.GetProcessedPercent(), 1), "text-align-center group-ending");

            builder.OpenComponent<MudTd>(10);
            builder.AddComponentParameter(11, "Class", "group-ending");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(cellBuilder => BuildReportButtons(cellBuilder, pair)));
            builder.CloseComponent();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Adds a MudTh and sets each optional parameter only when it is given; a null text leaves the
    /// header cell empty, as above the category and report-button columns.
    /// </summary>
    private static void BuildHeaderCell(RenderTreeBuilder builder, string text, string cssClass = null,
        string colspan = null, string style = null)
    {
        builder.OpenComponent<MudTh>(0);
        if (cssClass != null)
        {
            builder.AddComponentParameter(1, "Class", cssClass);
        }

        if (colspan != null)
        {
            builder.AddComponentParameter(2, "colspan", colspan);
        }

        if (style != null)
        {
            builder.AddComponentParameter(3, "Style", style);
        }

        if (text != null)
        {
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, text)));
        }

        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps AnalyticsInfoFragment in a MudTd; the tuple fixes the category, status and colour flag
    /// for that cell.
    /// </summary>
    private void BuildCountCell(RenderTreeBuilder builder, GridCategoryType gridCategory, WarningStatusType status,
        bool red, string cssClass)
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddAttribute(2, "ChildContent",
            (RenderFragment)(cellBuilder => cellBuilder.AddContent(0, AnalyticsInfoFragment((gridCategory, status, red)))));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the percent followed by " %", in the success colour at 100 or above and in the error
    /// colour below.
    /// </summary>
    private static void BuildPercentCell(RenderTreeBuilder builder, double percent, string cssClass)
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddComponentParameter(1, "Class", cssClass);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(cellBuilder =>
        {
            cellBuilder.OpenComponent<MudText>(0);
            cellBuilder.AddComponentParameter(1, "Color", percent >= 100d ? Color.Success : Color.Error);
            cellBuilder.AddComponentParameter(2, "Typo", Typo.inherit);
            cellBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder =>
            {
                textBuilder.AddContent(0, percent);
                textBuilder.AddContent(1, " %");
            }));
            cellBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The Fails category gets an empty cell. Other categories get HTML, CSV and SARIF save
    /// buttons, and the four MISRA categories also get a MISRA compliance button. Each closure
    /// captures the whole pair, so it reports on the list held at render time.
    /// </summary>
    private void BuildReportButtons(RenderTreeBuilder builder, KeyValuePair<GridCategoryType, List<AtlasWarning>> pair)
    {
        if (pair.Key.Equals(GridCategoryType.Fails))
        {
            return;
        }

        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Justify", Justify.FlexStart);
        builder.AddComponentParameter(2, "Spacing", 2);
        builder.AddComponentParameter(3, "Row", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            // The HTML report button is disabled while ReportStateContainer.PVSReportFilePath is
            // null or empty; the other buttons are always enabled.
            BuildReportButton(stackBuilder, localizer.StatisticsTab_Save_HtmlReport_Tooltip, "icon-label html-icon",
                ReportIcon, () => OnClickSaveMarkupReport(pair),
                string.IsNullOrEmpty(ReportStateContainer.PVSReportFilePath));
            BuildReportButton(stackBuilder, localizer.ReportTab_Grid_CSV_Save, "icon-label csv-icon",
                ReportIcon, () => OnClickSaveAsCSV(pair), false);
            BuildReportButton(stackBuilder, localizer.StatisticsTab_Save_HtmlReport_Tooltip, "icon-label sarif-icon",
                ReportIcon, () => OnClickSaveAsSarif(pair), false);

            if (pair.Key is GridCategoryType.MISRAC2012 or GridCategoryType.MISRAC2023
                or GridCategoryType.MISRACpp2008 or GridCategoryType.MISRACpp2023)
            {
                BuildReportButton(stackBuilder, localizer.StatisticsTab_Save_HtmlReport_MISRA_Tooltip, "icon-label misra-icon",
                    MisraIcon, () => OnClickSaveMisraReport(pair), false);
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Icon button inside a bottom-placed tooltip that appears after a delay of 500 and not on
    /// focus; onClick is wrapped into an EventCallback bound to this component.
    /// </summary>
    private void BuildReportButton(RenderTreeBuilder builder, string tooltip, string cssClass, string icon,
        Func<Task> onClick, bool disabled)
    {
        builder.OpenComponent<MudTooltip>(0);
        builder.AddComponentParameter(1, "ShowOnFocus", false);
        builder.AddComponentParameter(2, "Delay", 500d);
        builder.AddComponentParameter(3, "Text", tooltip);
        builder.AddComponentParameter(4, "Placement", Placement.Bottom);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudIconButton>(0);
            tooltipBuilder.AddComponentParameter(1, "Class", cssClass);
            tooltipBuilder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            tooltipBuilder.AddComponentParameter(3, "Icon", icon);
            tooltipBuilder.AddComponentParameter(4, "Variant", Variant.Filled);
            tooltipBuilder.AddComponentParameter(5, "Size", Size.Small);
            tooltipBuilder.AddComponentParameter(6, "Color", Color.Primary);
            tooltipBuilder.AddComponentParameter(7, "Disabled", disabled);
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Snackbar action button; FullWidth is set only when requested, which happens for the lone
    /// Open folder button.
    /// </summary>
    private void BuildSnackButton(RenderTreeBuilder builder, string text, Action onClick, bool fullWidth)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(2, "Variant", Variant.Filled);
        builder.AddComponentParameter(3, "Color", Color.Success);
        builder.AddComponentParameter(4, "Size", Size.Small);
        if (fullWidth)
        {
            builder.AddComponentParameter(5, "FullWidth", true);
        }

        builder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Attaches the three handlers that Dispose detaches; warningsByCategory stays empty until the
    /// first WarningsReplaced event arrives.
    /// </summary>
    protected override void OnInitialized()
    {
        userContainer.LanguageChanged += OnEventNeedRender;
        WarningsManager.WarningsUpdated += OnWarningsUpdated;
        WarningsManager.WarningsReplaced += OnWarningsReplaced;
    }

    /// <summary>
    /// Event handlers must be async void; InvokeAsync moves StateHasChanged onto the renderer's
    /// dispatcher in case the event is raised on another thread.
    /// </summary>
    private async void OnEventNeedRender(object sender, EventArgs a)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Only re-renders: the grouping stays as it is, and counts are recomputed from Status during
    /// render.
    /// </summary>
    private async void OnWarningsUpdated(object sender, EventArgs a)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Rebuilds warningsByCategory from scratch. For each allowed category in
    /// UIConsts.AnalyzerTypeByFilterCategories, every warning whose AnalyzerTypes contains that
    /// category's flag is appended, so a warning carrying two matching flags appears in both lists
    /// and is counted in both rows.
    /// </summary>
    private async void OnWarningsReplaced(object sender, WarningsLoadingArgs args)
    {
        warningsByCategory.Clear();
        // Materialized once, so the per-category filtering does not re-enumerate args.Warnings.
        var warnings = args.Warnings.ToList();

        foreach (var pair in UIConsts.AnalyzerTypeByFilterCategories
                     .Where(pair => _allowedCategories.Contains(pair.Key)))
        {
            foreach (var warning in warnings.Where(r => r.AnalyzerTypes.HasFlag(pair.Value)))
            {
                // The list is created only on the first match, which keeps categories with no
                // warnings out of the dictionary.
                if (!warningsByCategory.TryGetValue(pair.Key, out var categoryList))
                {
                    categoryList = [];
                    warningsByCategory[pair.Key] = categoryList;
                }

                categoryList.Add(warning);
            }
        }

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Called from the count chips; hands the category and status to the report state container so
    /// it can show the matching warnings.
    /// </summary>
    public void OnClickSelectCategory(GridCategoryType category, WarningStatusType status)
    {
        ReportStateContainer.OpenReportView(new WarningAnalyticsArgs
        {
            Category = category,
            Status = status,
        });
    }

    /// <summary>
    /// Asks for a path, where an empty path ends the flow. It then shows the loading circle, builds
    /// the report, delivers the file and shows a snackbar with an Open button. Any exception goes
    /// to an alert dialog.
    /// </summary>
    private async Task OnClickSaveMarkupReport(KeyValuePair<GridCategoryType, List<AtlasWarning>> pair)
    {
        try
        {
            var (savePath, fileName) =
                await fileDownloadPathProvider.GetDownloadPath(
                    UIUtils.GetDefaultHtmlReportName(userContainer.CultureInfo,
                        userContainer.GetUserDate(DateTime.UtcNow)), "html");

            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }

            // Each save gets a fresh CancellationTokenSource; the loading circle and the creator
            // receive it through these parameters and its token.
            var loadingParameters = new LoadingCircleParameters() {
                Text = localizer.StatisticsTab_Save_HtmlReport_Saving_ActionInfo,
                CancelButton = localizer.Button_Cancel,
                CancelText = localizer.Loading_Cancel_Snack_ActionInfo,
                TokenSource = new CancellationTokenSource()
            };

            await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
            {
                Visible = true,
                Parameters = loadingParameters,
            });

            // A false result skips delivery and the snackbar, and the finally block still hides
            // the circle.
            if (!await markupReportCreator.Create(WorkspaceContainer, ReportStateContainer, savePath, pair.Value,
                    pair.Key, loadingParameters, loadingParameters.TokenSource.Token))
            {
                return;
            }

            // Runs only after the creator succeeds, with the path and file name returned by
            // GetDownloadPath.
            await fileDownloadProvider.Process(savePath, fileName);
            AddSuccessReportSavingSnack(savePath, true, localizer.StatisticsTab_WReport_Snack_Successful);
        }
        catch (Exception exception)
        {
            await dialogService.AlertException(exception);
        }
        finally
        {
            // Runs on every exit, including the early returns, so it can also run when the circle
            // was never shown.
            await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible    = false });
        }
    }

    /// <summary>
    /// Follows the HTML flow, but failures come back as the exception element of the creator's
    /// result and are formatted into the CSV error text.
    /// </summary>
    private async Task OnClickSaveAsCSV(KeyValuePair<GridCategoryType, List<AtlasWarning>> pair)
    {
        var (savePath, fileName) = await fileDownloadPathProvider.GetDownloadPath(UIUtils.GetDefaultCSVReportName(userContainer.CultureInfo, userContainer.GetUserDate(DateTime.UtcNow)), "csv");
        if (string.IsNullOrEmpty(savePath))
        {
            return;
        }

        var loadingParameters = new LoadingCircleParameters() {
            Text = localizer.ReportTab_Grid_CSV_Saving_ActionInfo,
            CancelButton = localizer.Button_Cancel,
            CancelText = localizer.Loading_Cancel_Snack_ActionInfo,
            TokenSource = new CancellationTokenSource()
        };

        await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
        {
            Visible = true,
            Parameters = loadingParameters,
        });

        // The boolean argument comes from UIUtils.GridCategoryHasSAST for this category.
        var (saved, exception) = await csvReportCreator.Create(ReportStateContainer, pair.Value, savePath, pair.Key, UIUtils.GridCategoryHasSAST(pair.Key), loadingParameters, loadingParameters.TokenSource.Token);

        // The circle is hidden before any alert or snackbar appears.
        await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = false });

        // An exception takes precedence over the saved flag; when there is neither, nothing
        // further is shown.
        if (exception != null)
        {
            await dialogService.AlertException(string.Format(localizer.ReportTab_Grid_CSV_Error, exception));
        }
        else if (saved)
        {
            await fileDownloadProvider.Process(savePath, fileName);
            AddSuccessReportSavingSnack(savePath, false, localizer.ReportTab_Grid_CSV_Snack_Successful);
        }
    }

    /// <summary>
    /// Mirrors OnClickSaveAsCSV, using the SARIF creator and the sarif extension.
    /// </summary>
    private async Task OnClickSaveAsSarif(KeyValuePair<GridCategoryType, List<AtlasWarning>> pair)
    {
        var (savePath, fileName) = await fileDownloadPathProvider.GetDownloadPath(UIUtils.GetDefaultSarifReportName(userContainer.CultureInfo, userContainer.GetUserDate(DateTime.UtcNow)), "sarif");
        if (string.IsNullOrEmpty(savePath))
        {
            return;
        }

        var loadingParameters = new LoadingCircleParameters() {
            Text = localizer.StatisticsTab_Save_HtmlReport_Saving_ActionInfo,
            CancelButton = localizer.Button_Cancel,
            CancelText = localizer.Loading_Cancel_Snack_ActionInfo,
            TokenSource = new CancellationTokenSource()
        };

        await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
        {
            Visible = true,
            Parameters = loadingParameters,
        });

        var (saved, exception) = await sarifReportCreator.Create(ReportStateContainer, pair.Value, savePath, loadingParameters, loadingParameters.TokenSource.Token);

        await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = false });

        if (exception != null)
        {
            await dialogService.AlertException(string.Format(localizer.ReportTab_Grid_CSV_Error, exception));
        }
        else if (saved)
        {
            await fileDownloadProvider.Process(savePath, fileName);
            AddSuccessReportSavingSnack(savePath, false, localizer.StatisticsTab_WReport_Snack_Successful);
        }
    }

    /// <summary>
    /// First half of the MISRA flow. It stores the category, then asks through GRPFileDialog
    /// whether to supply a file. A Data of true with a captured upload opens the picker, whose
    /// FilesChanged callback continues in DownloadMisraReport with the chosen file. Any other
    /// result that is not cancelled continues at once with no file.
    /// </summary>
    private async Task OnClickSaveMisraReport(KeyValuePair<GridCategoryType, List<AtlasWarning>> pair)
    {
        // Must be set before the dialog, because the picker callback carries no category.
        this.category = pair.Key;
        var result = await dialogService.Request<GRPFileDialog>();
        if (result.Canceled)
        {
            return;
        }

        // Data is matched against true, so a missing or non-boolean result falls through to a
        // report without a file.
        if (result.Data is true && fileUpload is not null)
        {
            await fileUpload.OpenFilePickerAsync();
            return;
        }
        await DownloadMisraReport(null);
    }

    /// <summary>
    /// Second half of the MISRA flow, reached either directly or from FilesChanged; grpFile may be
    /// null.
    /// </summary>
    private async Task DownloadMisraReport(IBrowserFile grpFile)
    {
        // Copied to a local so that a later click rewriting category during the awaits below does
        // not change the category used for this report.
        var categoryBuf = category;
        // With no warnings for the category there is no path prompt and no report.
        if (!warningsByCategory.TryGetValue(categoryBuf, out var warnings))
        {
            return;
        }

        try
        {
            var (savePath, fileName) =
                await
                fileDownloadPathProvider.GetDownloadPath(
                    UIUtils.GetDefaultMisraReportName(userContainer.CultureInfo, categoryBuf,
                        userContainer.GetUserDate(DateTime.UtcNow)), "html");

            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }

            var loadingParameters = new LoadingCircleParameters() {
                Text = localizer.StatisticsTab_Save_HtmlReport_Saving_ActionInfo,
                CancelButton = localizer.Button_Cancel,
                CancelText = localizer.Loading_Cancel_Snack_ActionInfo,
                TokenSource = new CancellationTokenSource()
            };

            await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
            {
                Visible = true,
                Parameters = loadingParameters,
            });

            // Unlike the other creators, this one receives only the token, not the loading
            // parameters.
            if (!await misraComplianceReportCreator.Create(warnings, categoryBuf, savePath, grpFile, loadingParameters.TokenSource.Token))
            {
                return;
            }

            await fileDownloadProvider.Process(savePath, fileName);
            AddSuccessReportSavingSnack(savePath, true, localizer.StatisticsTab_WReport_Snack_Successful);
        }
        catch (Exception exception)
        {
            await dialogService.AlertIfError(exception);
        }
        finally
        {
            await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = false });
        }
    }

    /// <summary>
    /// Desktop builds get the rich snack with open actions and twice the configured visible
    /// duration; other builds get a plain success message.
    /// </summary>
    private void AddSuccessReportSavingSnack(string filePath, bool openButton, string message)
    {
        if (UIMeta.IsDesktop)
        {
            snackbar.Add(SuccessReportSavingSnack((message, filePath, openButton)), Severity.Success,
                options =>
                {
                    snackbar.ConfigureOptions(options);
                    // The doubling comes after ConfigureOptions, so it applies to the configured
                    // value.
                    options.VisibleStateDuration *= 2;
                });
        }
        else
        {
            snackbar.AddSuccessSnack(message);
        }
    }

    /// <summary>
    /// Example: ContainerClass "mt-4" gives "pa-2 mt-4", while null or empty gives "pa-2" because
    /// the trailing space is trimmed.
    /// </summary>
    private string GetContainerClass()
    {
        return ("pa-2 " + ContainerClass).Trim();
    }

    /// <summary>
    /// Explicit implementation that removes the same three handlers added in OnInitialized, so
    /// events raised after disposal no longer reach this component.
    /// </summary>
    void IDisposable.Dispose()
    {
        userContainer.LanguageChanged -= OnEventNeedRender;
        WarningsManager.WarningsUpdated -= OnWarningsUpdated;
        WarningsManager.WarningsReplaced -= OnWarningsReplaced;
    }
}
