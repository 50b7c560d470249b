/*
 * Blazor component that shows the loaded warnings in a filtered grid beside a read-only Monaco
 * editor with tabs for source files and documentation. A workspace file change either opens a
 * plain file tab or loads a report: a .pvsmap goes through pvsmapManager, and any other report is
 * parsed on a worker thread and handed to WarningsManager.ReplaceWarnings. The WarningsReplaced
 * and WarningsUpdated events then rebuild the rows from the grid state kept in
 * ReportStateContainer. Selecting a row makes it the active warning and moves the navigation
 * widget, and opening a position loads the file and reveals its line. After the first render the
 * component registers JS listeners that call back OnMarkupPanelResized, OnColumnsResized and
 * OnHotkey, and DisposeAsync removes them along with every event subscription.
 */
using System.Globalization;
using System.Text;

using BlazorMonaco.Editor;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using MudBlazor;

using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Components.PVSGrid;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.JS;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;

using EditorPosition = BlazorMonaco.Position;

namespace BelraVex.Atlas.AtlasUILibrary.Components.Report;

public partial class ReportTab<TWarningsHelper, TErrorsPage, TDocumentationPage> : ComponentBase, IAsyncDisposable
	where TWarningsHelper : WarningsHelperBase
	where TErrorsPage : CodeNotFoundTabBase
	where TDocumentationPage : DocumentationTabBase
{
	/// <summary>
	/// Class and element ids shared with the markup and with the JS listeners registered in
	/// OnAfterRenderAsync; they must match the rendered elements.
	/// </summary>
	private const string GridClass = "pvsgrid";
	private const string GridId = "report-tab-pvsgrid";
	private const string HeaderId = "report-tab-header";
	private const string GridAreaId = "report-tab-grid";
	private const string GridResizerId = "report-tab-grid-resizer";
	private const string MarkupPanelId = "report-tab-markup-panel";
	private const string MarkupPanelResizerId = "report-tab-markup-panel-resizer";

	// KeyboardEvent.keyCode values of the grid's hotkeys
	private const int KeyUp = 38;
	private const int KeyDown = 40;
	private const int KeyC = 67;

	/// <summary>
	/// Status filter choices: null shows any status, and Unmarked matches whatever
	/// AtlasUtils.IsUnmarkedStatus accepts (see FitsFilters). The view's status options follow
	/// these two.
	/// </summary>
	private static readonly WarningStatusType?[] StatusOptions =
		[null, WarningStatusType.Unmarked, .. UIConsts.ViewStatusOptions.Cast<WarningStatusType?>()];

	[Inject] private AtlasLocalizationProvider localizer { get; set; } = null!;
	[Inject] private IUserContainer userContainer { get; set; } = null!;
	[Inject] private PVSMapManager pvsmapManager { get; set; } = null!;
	[Inject] private AtlasDialogService dialogService { get; set; } = null!;
	[Inject] private AtlasSnackbar snackbar { get; set; } = null!;
	[Inject] private IOSInteractiveProvider osInteractiveProvider { get; set; } = null!;
	[Inject] private ThemeProvider themeProvider { get; set; } = null!;
	[Inject] private IJSRuntime jsRuntime { get; set; } = null!;
	[Inject] private JsMarkupPanelProvider jsMarkupPanelProvider { get; set; } = null!;
	[Inject] private JsPVSComponentProvider jsPVSComponentProvider { get; set; } = null!;
	[Inject] private JsKeydownListeningProvider jsKeydownListeningProvider { get; set; } = null!;
	[Inject] private JsUtilitiesProvider jsUtilitiesProvider { get; set; } = null!;

	/// <summary>
	/// Supplied by ancestor components and already set when OnInitialized subscribes to their
	/// events.
	/// </summary>
	[CascadingParameter]
	public IReportStateContainer ReportStateContainer { get; set; } = null!;
	[CascadingParameter]
	public IWorkspaceContainer WorkspaceContainer { get; set; } = null!;
	[CascadingParameter]
	public WarningsManager WarningsManager { get; set; } = null!;

	[Parameter]
	public string ContainerClass { get; set; }

	/// <summary>
	/// Hosts the TWarningsHelper component; warningsHelper is null until the component has been
	/// rendered and its instance set.
	/// </summary>
	private DynamicComponent warningsHelperDynamicComponent = null!;
	/// <summary>
	/// Component references bound in the markup, so they are null before the first render.
	/// </summary>
	private StandaloneCodeEditor editor = null!;
	private EditorLineNavigationWidget navigationWidget = null!;
	/// <summary>
	/// Lets JS call the [JSInvokable] methods; it is created on the first render and disposed in
	/// DisposeAsync.
	/// </summary>
	private DotNetObjectReference<ReportTab<TWarningsHelper, TErrorsPage, TDocumentationPage>> dotNetReference;

	/// <summary>
	/// Warnings that pass the current filters, in WarningsManager order; FilterRows replaces the
	/// whole list.
	/// </summary>
	private List<AtlasWarning> rows = [];
	private AtlasWarning selectedWarning;
	private readonly List<EditorTab> editorTabs = [];
	/// <summary>
	/// Index into editorTabs. CloseTab and CloseTabs set it to -1 before activating another tab, so
	/// ActivateTab does not save the editor cursor into a tab that now sits at the old index.
	/// </summary>
	private int activeTabIndex;
	private bool editorInitialized;
	/// <summary>
	/// Records a tab restore that was asked for before the editor finished loading; OnEditorInit
	/// carries it out.
	/// </summary>
	private bool tabsRestoreRequested;
	private readonly List<PVSGridTextFilter> textFilters;
	private readonly Func<GridSaveOption, bool, Task<bool>> saveFunc;
	private readonly Func<AtlasWarning, AtlasWarningPosition, Task> openPositionFunc;
	private readonly Func<AtlasWarning, AtlasWarningPosition, Task> selectPositionFunc;

	private TWarningsHelper warningsHelper => warningsHelperDynamicComponent?.Instance as TWarningsHelper;

	/// <summary>
	/// Null when activeTabIndex is out of range, for example -1 or with no tabs open.
	/// </summary>
	private EditorTab ActiveTab => editorTabs.ElementAtOrDefault(activeTabIndex);

	public ReportTab()
	{
		// Each filter reads one text from a warning. DefaultOrder must match exactly, while the
		// others match by substring. The SAST accessor depends on the current grid category, and
		// FilterRows disables that filter for categories without SAST.
		textFilters =
		[
			new PVSGridTextFilter(GridFilterType.FilterDefaultOrder, w => w.DefaultOrder.ToString()) { ValueEquals = true },
			new PVSGridTextFilter(GridFilterType.FilterCodes, w => w.Code),
			new PVSGridTextFilter(GridFilterType.FilterSAST, w => w.GetSASTValueByFilterCategory(ReportStateContainer.GridCategory)),
			new PVSGridTextFilter(GridFilterType.FilterMessages, w => w.Message),
			new PVSGridTextFilter(GridFilterType.FilterProjects, w => string.Join(", ", w.Projects)),
			new PVSGridTextFilter(GridFilterType.FilterFiles, w => w.FilePath)
		];
		// Only a true result from SavePVSMap counts as success; null or false does not.
		saveFunc = async (option, savingFromMarkup) => await warningsHelper.SavePVSMap(option, savingFromMarkup) == true;
		openPositionFunc = OpenPosition;
		selectPositionFunc = SelectWarning;
	}

	/// <summary>
	/// Every subscription made here is removed in DisposeAsync. The first FilterRows fills the grid
	/// from any warnings that are already loaded.
	/// </summary>
	protected override void OnInitialized()
	{
		userContainer.LanguageChanged += OnEventNeedRender;
		themeProvider.OnChange += OnThemeChanged;

		WarningsManager.WarningsReplaced += OnWarningsReplaced;
		WarningsManager.WarningsUpdated += OnWarningsUpdated;
		WarningsManager.FindWarningNeeded += OnFindWarningNeeded;

		WorkspaceContainer.WorkspaceFileChanged += OnWorkspaceFileChanged;

		ReportStateContainer.ReportTabOpened += OnReportTabOpened;
		ReportStateContainer.OnApplyUserSettingsTabsRequested += OnApplyUserSettingsTabsRequested;

		FilterRows();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		// The JS listeners are registered only once, because the elements they target exist only
		// after the first render.
		if (!firstRender)
		{
			return;
		}

		dotNetReference = DotNetObjectReference.Create(this);
		// The markup panel starts open or closed from the saved state and reports each change
		// through OnMarkupPanelResized.
		await jsMarkupPanelProvider.AddResizeListener(MarkupPanelId, MarkupPanelResizerId, 250, 0.5, dotNetReference,
			nameof(OnMarkupPanelResized), ReportStateContainer.MarkupPanelOpened);
		await jsPVSComponentProvider.AddResizeListener(GridAreaId, GridResizerId, 150, 320, HeaderId);
		await jsPVSComponentProvider.AddTableColumnResizeListener(GridClass, "table-column-resizer", 40, dotNetReference, nameof(OnColumnsResized));
		// Only Up, Down and C are listened for, which is why OnHotkey treats every code other than
		// C as an arrow key.
		await jsKeydownListeningProvider.AddKeydownListener(GridClass, null, dotNetReference, nameof(OnHotkey),
			[KeyUp, KeyDown], [KeyC], [], []);
	}

	#region Opening reports

	/// <summary>
	/// The event may be raised off the renderer's context, so the load runs through InvokeAsync.
	/// </summary>
	private async void OnWorkspaceFileChanged(object sender, WorkspaceFileArgs args)
	{
		await InvokeAsync(() => OpenWorkspaceFile(args));
	}

	private async Task OpenWorkspaceFile(WorkspaceFileArgs args)
	{
		string path = args.FilePath;
		// A file that is not a report opens as an editor tab instead.
		if (!AtlasUtils.IsReportFile(path))
		{
			await OpenFile(path);
			return;
		}

		// A null result from CheckChanges stops the load and leaves the current report in place.
		if (await warningsHelper.CheckChanges() is null)
		{
			return;
		}

		// The token source is passed to pvsmapManager.Load or ReadReport, and it travels with the
		// loading circle's cancel button.
		var loadingParameters = new LoadingCircleParameters
		{
			Text = string.Format(localizer.Loading_File_ActionInfo, Path.GetFileName(path)),
			CancelButton = localizer.Button_Cancel,
			CancelText = localizer.Loading_Cancel_Snack_ActionInfo,
			TokenSource = new CancellationTokenSource()
		};
		await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = true, Parameters = loadingParameters });

		// Stays null on success. A cancellation is kept as it is, and any other failure is wrapped
		// in an AtlasError that carries the localized loading message.
		Exception error = null;
		if (AtlasUtils.IsPVSMapFile(path))
		{
			(_, error) = await pvsmapManager.Load(WorkspaceContainer, ReportStateContainer, WarningsManager, path, args.BySettings,
				loadingParameters: loadingParameters, token: loadingParameters.TokenSource.Token);
		}
		else
		{
			try
			{
				// Parsing runs on the thread pool. The data mode is reset to None only after a
				// successful read, before the new warnings replace the old ones.
				var warnings = await Task.Run(() => ReadReport(path, loadingParameters.TokenSource.Token));
				ReportStateContainer.ChangeAppDataMode(AppDataMode.None);
				WarningsManager.ReplaceWarnings(new WarningsLoadingArgs { SourcePath = path, Warnings = warnings, BySettings = args.BySettings });
			}
			catch (Exception e)
			{
				error = e is OperationCanceledException ? e : new AtlasError($"{localizer.EVBENORLog_Loading_Error}\n{e.Message}");
			}
		}

		// The circle is hidden on every path, including failure and cancellation, before any alert
		// is shown.
		await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = false });

		// When AlertIfError returns true for a load started from saved settings, the warnings are
		// replaced with an empty WarningsLoadingArgs.
		if (await dialogService.AlertIfError(error) && args.BySettings)
		{
			WarningsManager.ReplaceWarnings(new WarningsLoadingArgs());
		}
	}

	/// <summary>
	/// Picks the parser by file type. SARIF text is read fully and parsed in memory, while a binlog
	/// or any other file goes through its reader's Parse with the token. Each result is mapped to
	/// Atlas warnings under the report's file name.
	/// </summary>
	private static async Task<List<AtlasWarning>> ReadReport(string path, CancellationToken token)
	{
		string reportName = Path.GetFileName(path);
		if (AtlasUtils.IsSarifFile(path))
		{
			var sarifReader = new SarifReportReader();
			var (data, error) = await sarifReader.ParseContent(await File.ReadAllTextAsync(path, token));
			// A SARIF parse error is thrown, so OpenWorkspaceFile wraps it as a loading error.
			return error is null ? sarifReader.MapAsAtlas(data, reportName).Warnings : throw error;
		}

		if (AtlasUtils.IsBinlogFile(path))
		{
			var binlogReader = new BinlogReportReader();
			return binlogReader.MapAsAtlas(await binlogReader.Parse(path, token), reportName).Warnings;
		}

		var reader = new PVSReportReader();
		return reader.MapAsAtlas(await reader.Parse(path, token), reportName).Warnings;
	}

	private async void OnWarningsReplaced(object sender, WarningsLoadingArgs args)
	{
		// The old selection is dropped along with the list it came from.
		selectedWarning = null;
		// A load from settings keeps the open tabs; RestoreTabs later reuses any tab whose
		// normalized path matches.
		if (!args.BySettings && editorTabs.Count > 0)
		{
			// the tabs of the previous report: its files are read afresh from the new report's source
			await InvokeAsync(() => CloseTabs(null));
		}

		FilterRows();
		// The rows must be rebuilt first, because FindWarning checks whether the warning is among
		// them.
		if (args.FilterWarningID is int defaultOrder)
		{
			await InvokeAsync(() => FindWarning(defaultOrder));
		}

		if (args.BySettings)
		{
			ReportStateContainer.ApplyUserSettingsTabs();
		}

		await InvokeAsync(StateHasChanged);
	}

	private async void OnWarningsUpdated(object sender, EventArgs a)
	{
		FilterRows();
		await InvokeAsync(StateHasChanged);
	}

	#endregion

	#region Grid

	private void FilterRows()
	{
		// The SAST filter is disabled for categories without SAST so that its leftover value hides
		// no rows. A null warning list gives no rows.
		textFilters.Single(f => f.Type.Equals(GridFilterType.FilterSAST)).Disabled = !UIUtils.GridCategoryHasSAST(ReportStateContainer.GridCategory);
		rows = WarningsManager.Warnings?.Where(FitsFilters).ToList() ?? [];
	}

	private bool FitsFilters(AtlasWarning warning)
	{
		WarningStatusType? status = ReportStateContainer.GridStatus;
		// A warning passes when its analyzer flags include the category's flag, its status fits
		// the status filter, its severity is enabled, and every text filter passes.
		return warning.AnalyzerTypes.HasFlag(UIConsts.AnalyzerTypeByFilterCategories[ReportStateContainer.GridCategory])
			&& (status is null || (status == WarningStatusType.Unmarked ? AtlasUtils.IsUnmarkedStatus(warning.Status) : warning.Status == status))
			&& ReportStateContainer.GridSeverityTypes.Contains(warning.Severity)
			&& textFilters.All(filter => FitsTextFilter(filter, warning));
	}

	/// <summary>
	/// A value that begins with the invert marker negates the match on the rest of the value. A
	/// disabled filter, an empty value, or a value that is only the marker lets every warning
	/// through. Matching is ordinal and ignores case.
	/// </summary>
	private static bool FitsTextFilter(PVSGridTextFilter filter, AtlasWarning warning)
	{
		string value = filter.Value ?? string.Empty;
		bool inverted = value.StartsWith(UIConsts.GridFilterInvertMarker);
		value = inverted ? value[UIConsts.GridFilterInvertMarker.Length..] : value;
		if (filter.Disabled || value.Length == 0)
		{
			return true;
		}

		string text = filter.TextAccessor(warning) ?? string.Empty;
		bool fits = filter.ValueEquals
			? text.Equals(value, StringComparison.OrdinalIgnoreCase)
			: text.Contains(value, StringComparison.OrdinalIgnoreCase);
		// XOR: for example, marker plus "V5" against "V501" gives fits true and inverted true, so
		// the warning is hidden.
		return fits != inverted;
	}

	private static bool IsInverted(PVSGridTextFilter filter) => filter.Value?.StartsWith(UIConsts.GridFilterInvertMarker) == true;

	private void OnCategoryChanged(GridCategoryType category)
	{
		ReportStateContainer.ChangeGridCategory(category);
		FilterRows();
	}

	private void OnStatusChanged(WarningStatusType? status)
	{
		ReportStateContainer.ChangeGridStatus(status);
		FilterRows();
	}

	private void OnSeverityChanged(WarningSeverityType severity, bool value)
	{
		if (value)
		{
			ReportStateContainer.AddGridSeverity(severity);
		}
		else
		{
			ReportStateContainer.RemoveGridSeverity(severity);
		}

		FilterRows();
	}

	private void OnFilterChanged(PVSGridTextFilter filter, string value)
	{
		filter.Value = value;
		FilterRows();
	}

	/// <summary>
	/// Toggles the marker at the start of the value and keeps the rest. A null value becomes the
	/// marker alone, which filters nothing.
	/// </summary>
	private void OnFilterInverted(PVSGridTextFilter filter) =>
		OnFilterChanged(filter, IsInverted(filter) ? filter.Value[UIConsts.GridFilterInvertMarker.Length..] : UIConsts.GridFilterInvertMarker + filter.Value);

	private void OnClearFilters()
	{
		textFilters.ForEach(f => f.Value = null);
		FilterRows();
	}

	/// <summary>
	///     Shows the warnings of a category and status with no other filter
	/// </summary>
	private void ShowAllOf(GridCategoryType category, WarningStatusType? status)
	{
		ReportStateContainer.ChangeGridCategory(category);
		ReportStateContainer.ChangeGridStatus(status);
		// Enables every severity, then clears the text filters, which also refilters the rows.
		foreach (var severity in Enum.GetValues<WarningSeverityType>())
		{
			ReportStateContainer.AddGridSeverity(severity);
		}

		OnClearFilters();
	}

	private void OnColumnChanged(Action<bool> change, bool value)
	{
		change(value);
		// Saved widths are stored by column index, so changing which columns show discards them.
		ReportStateContainer.SetGridColumnWidth([]);
	}

	/// <summary>
	/// An index without a saved width, or with a null one, gives no style. The width is written
	/// with the invariant culture so the decimal separator is a dot.
	/// </summary>
	private string GetColumnStyle(int index) =>
		ReportStateContainer.GridColumnsWidth.ElementAtOrDefault(index) is double width
			? $"width: {width.ToString(CultureInfo.InvariantCulture)}px"
			: null;

	private string GetRowClass(AtlasWarning warning, int index) => warning == selectedWarning ? "pvsgrid-selected-row" : null;

	/// <summary>
	/// ScrollTo focuses a row by this id.
	/// </summary>
	private static string GetRowId(AtlasWarning warning) => $"pvsgrid-row-{warning.DefaultOrder}";

	private async void OnReportTabOpened(object sender, WarningAnalyticsArgs args)
	{
		// A null argument leaves the grid as it is; otherwise the grid is reset to show everything
		// of that category and status.
		if (args is null)
		{
			return;
		}

		ShowAllOf(args.Category, args.Status);
		await InvokeAsync(StateHasChanged);
	}

	private async void OnFindWarningNeeded(object sender, int defaultOrder)
	{
		await InvokeAsync(() => FindWarning(defaultOrder));
	}

	private async Task FindWarning(int defaultOrder)
	{
		var warning = WarningsManager.Warnings?.FirstOrDefault(w => w.DefaultOrder == defaultOrder);
		if (warning is null)
		{
			return;
		}

		// If the filters hide the warning, the grid switches to the first view category whose
		// analyzer flag the warning has (Fails if none), with any status, all severities and no
		// text filters.
		if (!rows.Contains(warning))
		{
			ShowAllOf(UIConsts.ViewCategoryOptions.OfType<GridCategoryType>()
				.FirstOrDefault(c => warning.AnalyzerTypes.HasFlag(UIConsts.AnalyzerTypeByFilterCategories[c]), GridCategoryType.Fails), null);
		}

		await SelectWarning(warning);
		StateHasChanged();
		await ScrollTo(warning);
	}

	private async Task OnRowClick(TableRowClickEventArgs<AtlasWarning> args) => await SelectWarning(args.Item);

	private async Task SelectNext(int step)
	{
		if (rows.Count == 0)
		{
			return;
		}

		int index = rows.IndexOf(selectedWarning);
		// With nothing selected, or the selection filtered out, Down picks the first row and Up
		// the last. Otherwise the index moves by step and stops at the ends: with 5 rows, index 4
		// and step 1, Clamp(5, 0, 4) keeps row 4.
		index = index < 0 ? (step > 0 ? 0 : rows.Count - 1) : Math.Clamp(index + step, 0, rows.Count - 1);
		await SelectWarning(rows[index]);
		await ScrollTo(rows[index]);
	}

	private async Task ScrollTo(AtlasWarning warning)
	{
		// focusing the row scrolls it into view; the focus goes back to the grid, whose rows may be re-rendered
		await jsUtilitiesProvider.SetFocus(GetRowId(warning));
		await jsUtilitiesProvider.SetFocus(GridId);
	}

	private async Task SelectWarning(AtlasWarning warning, AtlasWarningPosition position = null)
	{
		selectedWarning = warning;
		WarningsManager.ReplaceActiveWarning(warning);

		// Without a given position the warning's first one is used. A warning with no positions is
		// still selected, but the navigation widget is not moved.
		position ??= warning.Positions.FirstOrDefault();
		if (position is not null)
		{
			await navigationWidget.Set(warning, position);
		}
	}

	private async Task CopyText(string text)
	{
		if (await osInteractiveProvider.CopyToClipboard(text))
		{
			snackbar.AddInfoSnack(localizer.ReportTab_Snack_Copied);
		}
	}

	private async Task OnClickFavorite(AtlasWarning warning)
	{
		// Listeners are notified only when the flag actually changed and the save succeeded.
		if (warning.ChangeFavorite(!warning.Favorite) && await saveFunc(GridSaveOption.JustSave, false))
		{
			WarningsManager.NotifyWarningUpdated(this, warning);
		}
	}

	/// <summary>
	/// The folder of the warning's file as PVSGridCommentDialog compares paths; null for a warning without a file.
	/// </summary>
	private string GetWarningFolder(AtlasWarning warning)
	{
		var path = warning.GetNormalizedFilePath(ReportStateContainer.GetCurrentSourceTreeRoot(), ReportStateContainer.GetCurrentBasePath(), ReportStateContainer.IsPVSMapLoaded);
		var folder = AtlasUtils.NormalizePath(Path.GetDirectoryName(path));
		// All trailing slashes collapse to one, so "/src/app" and "/src/app/" both give
		// "/src/app/". An empty folder gives null.
		return string.IsNullOrEmpty(folder) ? null : folder.TrimEnd('/') + "/";
	}

	/// <summary>
	/// Sets the status (and the comment) chosen in PVSGridCommentDialog to every warning of the folder or code, then saves.
	/// </summary>
	private async Task MarkWarnings(AtlasWarning warning, string path, string code)
	{
		// The dialog receives every loaded warning, not only the filtered rows. It returns the
		// chosen warnings, status and comment as a tuple.
		var result = await dialogService.Request(new DialogParameters<PVSGridCommentDialog>
		{
			{ x => x.ReportStateContainer, ReportStateContainer },
			{ x => x.Warnings, WarningsManager.Warnings },
			{ x => x.InitStatus, warning.Status },
			{ x => x.Path, path },
			{ x => x.Code, code }
		});
		// A cancel, or a result of any other shape, marks nothing.
		if (result.Canceled || result.Data is not ValueTuple<List<AtlasWarning>, WarningStatusType, string>(var warnings, var status, var comment))
		{
			return;
		}

		foreach (var fitWarning in warnings)
		{
			// Every returned warning gets the status and the comment under the current user name.
			fitWarning.ChangeStatus(status, userContainer.UserName);
			fitWarning.AddComment(comment, userContainer.UserName);
		}

		if (await saveFunc(GridSaveOption.JustSave, false))
		{
			snackbar.AddSuccessSnack(localizer.GetLocalizedSuccessfulChangingWarningsByCount(warnings.Count));
		}
		// The update notice goes out whether or not the save succeeded, because the warnings were
		// changed in memory either way.
		WarningsManager.NotifyWarningsUpdated();
	}

	[JSInvokable]
	public async Task OnHotkey(int keyCode, bool ctrl, bool shift, bool alt)
	{
		if (keyCode == KeyC)
		{
			if (selectedWarning is not null)
			{
				await CopyText(selectedWarning.GetInfo());
			}
		}
		else
		{
			await SelectNext(keyCode == KeyDown ? 1 : -1);
		}

		StateHasChanged();
	}

	[JSInvokable]
	public void OnColumnsResized(double?[] widths) => ReportStateContainer.SetGridColumnWidth(widths);

	[JSInvokable]
	public void OnMarkupPanelResized(bool isOpen) => ReportStateContainer.ChangeMarkupPanelOpened(isOpen);

	#endregion

	#region Editor

	/// <summary>
	/// The editor is read-only. Its theme follows dark mode when it is created, and OnThemeChanged
	/// updates the theme afterwards.
	/// </summary>
	private StandaloneEditorConstructionOptions GetEditorOptions(StandaloneCodeEditor _) => new()
	{
		ReadOnly = true,
		ReadOnlyMessage = new BlazorMonaco.MarkdownString { Value = localizer.ReportTab_Editor_ReadOnlyHint },
		AutomaticLayout = true,
		Theme = themeProvider.IsDarkMode ? "vs-dark" : "vs"
	};

	private async Task OnEditorInit()
	{
		// Carries out a tab restore that was asked for before the editor was ready.
		editorInitialized = true;
		if (tabsRestoreRequested)
		{
			await RestoreTabs();
		}
	}

	/// <summary>
	/// Keeps the navigation widget aligned with the scrolled text.
	/// </summary>
	private void OnEditorScroll(BlazorMonaco.ScrollEvent args) => navigationWidget.SetOffset(args.ScrollLeft, args.ScrollTop);

	private async Task OpenPosition(AtlasWarning warning, AtlasWarningPosition position)
	{
		string sourceTreeRoot = ReportStateContainer.GetCurrentSourceTreeRoot();
		string path = position.GetNormalizedFilePath(sourceTreeRoot, ReportStateContainer.GetCurrentBasePath(),
			pvsmapLoaded: ReportStateContainer.IsPVSMapLoaded);
		// A relative path cannot be resolved without a source tree root or a loaded .pvsmap, so
		// the helper is asked to offer the settings tab instead.
		if (string.IsNullOrEmpty(sourceTreeRoot) && !ReportStateContainer.IsPVSMapLoaded && !path.IsAbsolutePath())
		{
			await warningsHelper.AskToOpenSettingsTab(EmptySourceTreeRootFragment, Path.GetFileName(path));
			return;
		}

		if (await OpenFile(path, warning.DefaultOrder) is CodeEditorTab codeTab)
		{
			// The saved position lets ActivateTab return to this line later.
			codeTab.Position = new EditorPosition { LineNumber = position.LineNumber, Column = 1 };
			await editor.SetSelection(new BlazorMonaco.Selection
			{
				SelectionStartLineNumber = position.LineNumber + 1, SelectionStartColumn = 1, PositionLineNumber = position.LineNumber, PositionColumn = 1
			}, null);
			await editor.RevealLineInCenter(position.LineNumber);
			navigationWidget.Show(await editor.GetTopForLineNumber(position.LineNumber), 0, 64);
		}
	}

	private async Task<EditorTab> OpenFile(string path, int? defaultOrder = null)
	{
		// The path is normalized before the lookup so that one file reuses one tab. Documentation
		// tabs are never matched.
		path = AtlasUtils.NormalizePath(path);
		var tab = editorTabs.FirstOrDefault(t => t is not DocsEditorTab && t.Description == path);
		if (tab is null)
		{
			// An error is shown as a snack, but a tab still opens. With no bytes it is a
			// CodeNotFound tab, and such tabs are not added to ReportTabs.
			var (bytes, error) = await pvsmapManager.GetFileBytes(WorkspaceContainer, ReportStateContainer, path);
			if (error is not null)
			{
				snackbar.AddErrorSnack(error.Message);
			}

			if (bytes is null)
			{
				tab = new CodeNotFoundEditorTab(path, null, defaultOrder);
			}
			else
			{
				// The language comes from the file extension, PlainText if the extension is
				// unmapped, and the text is decoded as UTF-8.
				var language = UIConsts.ExtensionMapping.GetValueOrDefault(Path.GetExtension(path), ProgramLanguage.PlainText);
				var model = await Global.CreateModel(jsRuntime, Encoding.UTF8.GetString(bytes), language.GetDescription());
				tab = new CodeEditorTab(model, path, language, ReportStateContainer.AppDataMode.HasWorkspace());
				ReportStateContainer.AddReportTab(path);
			}

			editorTabs.Add(tab);
		}

		await ActivateTab(editorTabs.IndexOf(tab));
		return tab;
	}

	private async Task OpenDocs(string code)
	{
		var tab = editorTabs.OfType<DocsEditorTab>().FirstOrDefault(t => t.Code == code);
		if (tab is null)
		{
			// One docs tab per code; the flag passed is whether the UI language is Ru.
			tab = new DocsEditorTab(code, userContainer.Language.Equals(AppLanguageType.Ru), null);
			editorTabs.Add(tab);
		}

		await ActivateTab(editorTabs.IndexOf(tab));
	}

	private async Task ActivateTab(int index)
	{
		// The cursor of the outgoing code tab is saved before the model switches, so coming back
		// to it restores the view.
		if (ActiveTab is CodeEditorTab previousTab && index != activeTabIndex)
		{
			previousTab.Position = await editor.GetPosition();
		}

		activeTabIndex = index;
		// The widget belongs to the previous position. An index of -1 or past the end leaves no
		// active tab and leaves the editor model unchanged.
		navigationWidget.Hide();
		if (ActiveTab is CodeEditorTab codeTab)
		{
			await editor.SetModel(codeTab.TextModel);
			if (codeTab.Position is not null)
			{
				await editor.SetPosition(codeTab.Position, null);
				await editor.RevealPositionInCenter(codeTab.Position);
			}
		}

		StateHasChanged();
	}

	private async Task CloseTab(MudTabPanel panel)
	{
		var tab = (EditorTab)panel.ID;
		var activeTab = ActiveTab;
		int index = activeTabIndex;
		await RemoveTab(tab);
		activeTabIndex = -1;
		// If the closed tab was active, the tab now at its index (or the last tab) takes over;
		// otherwise the previously active tab stays active at its new index. Example: with tabs A,
		// B, C and B active, closing B activates C, while closing A keeps B, now at index 0.
		await ActivateTab(tab == activeTab ? Math.Min(editorTabs.Count - 1, index) : editorTabs.IndexOf(activeTab));
	}

	private async Task CloseTabs(EditorTab keptTab)
	{
		// A null keptTab closes every tab; the first remaining tab, if any, is then activated.
		foreach (var tab in editorTabs.Where(t => t != keptTab).ToList())
		{
			await RemoveTab(tab);
		}

		activeTabIndex = -1;
		await ActivateTab(0);
	}

	private async Task RemoveTab(EditorTab tab)
	{
		editorTabs.Remove(tab);
		// Code tabs also leave ReportTabs and dispose of their Monaco model; other tabs are only
		// dropped from the list.
		if (tab is CodeEditorTab codeTab)
		{
			ReportStateContainer.RemoveReportTab(codeTab.Description);
			await codeTab.TextModel.DisposeModel();
		}
	}

	private async void OnApplyUserSettingsTabsRequested(object sender, EventArgs a)
	{
		// the code models can be made once the editor's scripts are loaded
		tabsRestoreRequested = true;
		if (editorInitialized)
		{
			await InvokeAsync(RestoreTabs);
		}
	}

	private async Task RestoreTabs()
	{
		tabsRestoreRequested = false;
		// The paths are opened in reverse so that the first saved path is opened last and ends up
		// active. ToList copies the list first, because OpenFile adds paths to ReportTabs during
		// the loop.
		foreach (string path in ReportStateContainer.ReportTabs.Reverse().ToList())
		{
			await OpenFile(path);
		}
	}

	private async void OnThemeChanged(object sender, EventArgs a)
	{
		// Before the editor is initialized, GetEditorOptions already picks up the current theme.
		if (editorInitialized)
		{
			await Global.SetTheme(jsRuntime, themeProvider.IsDarkMode ? "vs-dark" : "vs");
		}
	}

	#endregion

	private async void OnEventNeedRender(object sender, EventArgs a)
	{
		await InvokeAsync(StateHasChanged);
	}

	/// <summary>
	/// Removes every handler added in OnInitialized so the shared containers stop calling this
	/// component, then removes the JS listeners. The .NET reference is disposed last and is null if
	/// no first render happened.
	/// </summary>
	async ValueTask IAsyncDisposable.DisposeAsync()
	{
		userContainer.LanguageChanged -= OnEventNeedRender;
		themeProvider.OnChange -= OnThemeChanged;

		WarningsManager.WarningsReplaced -= OnWarningsReplaced;
		WarningsManager.WarningsUpdated -= OnWarningsUpdated;
		WarningsManager.FindWarningNeeded -= OnFindWarningNeeded;

		WorkspaceContainer.WorkspaceFileChanged -= OnWorkspaceFileChanged;

		ReportStateContainer.ReportTabOpened -= OnReportTabOpened;
		ReportStateContainer.OnApplyUserSettingsTabsRequested -= OnApplyUserSettingsTabsRequested;

		await jsMarkupPanelProvider.RemoveResizeListener();
		await jsPVSComponentProvider.RemoveResizeListener();
		await jsPVSComponentProvider.RemoveTableColumnResizeListener();
		await jsKeydownListeningProvider.RemoveKeydownListener(GridClass);
		dotNetReference?.Dispose();
	}
}
