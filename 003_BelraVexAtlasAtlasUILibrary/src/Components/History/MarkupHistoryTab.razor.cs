/*
 * Shows a paged, filterable history of actions on warnings: comments, severity changes and status
 * changes. Rows come from the warnings held by WarningsManager or, when a PVS map is loaded, from
 * a database opened for each load. Search text, the status and severity toggles, page selection
 * and manager events all lead to OnPageSelectedChanged. That method reloads one page and links
 * each action to its warning by DbId in actionsDict. GetWhereQuery builds the filter both sources
 * use, and the event subscriptions made in OnInitialized are removed in Dispose.
 */
using Microsoft.AspNetCore.Components;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasUILibrary.Components.History
{
	public partial class MarkupHistoryTab :
		SmartRenderSetParameters,
		IDisposable
	{
		private const int _rowsPerPage = 50;

		[Inject]
		private AtlasLocalizationProvider localizer { get; set; } = null!;
		[Inject]
		private IDbAtlasMapAsyncService dbAtlasAsyncService { get; set; } = default!;
		[Inject]
		private IUserContainer userContainer { get; set; } = default!;
		[Inject]
		private AtlasDialogService dialogService { get; set; } = default!;

		[CascadingParameter]
		public IWorkspaceContainer WorkspaceContainer { get; set; } = null!;
		[CascadingParameter]
		public IReportStateContainer ReportStateContainer { get; set; } = null!;
		[CascadingParameter]
		public WarningsManager WarningsManager { get; set; } = null!;

		private string searchString = string.Empty;
		private bool showStatus = true;
		private bool showSeverity = true;
		private LayoutLoadingCircle loadingCircle = null!;

		private int totalCount;
		private int currentPage;

		private Dictionary<WarningAction, AtlasWarning> actionsDict = new();

		/// <summary>
		/// Clamps the stored page so a shrinking total never leaves the pager past the last page.
		/// </summary>
		private int CurrentPage => int.Min(currentPage, PagesCount);
		/// <summary>
		/// Ceiling division with a floor of one page: 0 rows gives 1 page, 50 gives 1 and 51 gives
		/// 2.
		/// </summary>
		private int PagesCount => Math.Max(1, (totalCount + _rowsPerPage - 1) / _rowsPerPage);

		protected override void OnInitialized()
		{
			userContainer.LanguageChanged += OnEventNeedRender;
			WarningsManager.WarningsUpdated += OnWarningsUpdated;
			WarningsManager.WarningsReplaced += OnWarningsReplaced;
		}

		private async void OnEventNeedRender(object? sender, EventArgs a)
		{
			await InvokeAsync(StateHasChanged);
		}

		private async void OnWarningsUpdated(object? sender, EventArgs a)
		{
			// Reloads the page already shown so updated warnings appear without moving the pager.
			await OnPageSelectedChanged(currentPage);
			await InvokeAsync(StateHasChanged);
		}
		private async void OnWarningsReplaced(object? sender, WarningsLoadingArgs args)
		{
			// A replaced warning set restarts the history at the first page.
			await OnPageSelectedChanged(1);
			await InvokeAsync(StateHasChanged);
		}

		private async Task OnPageSelectedChanged(int page)
		{
			this.currentPage = page;
			await loadingCircle.Show();
			await Task.Delay(10);
			try
			{
				// Cleared before loading so a failed load leaves no links from the previous page.
				actionsDict.Clear();
				(var list, int totalCount) = await LoadData();
				this.totalCount = totalCount;
				if (WarningsManager.Warnings != null)
				{
					// A duplicate DbId would make ToDictionary throw, and the catch below would
					// then handle it.
					var warnings = WarningsManager.Warnings.ToDictionary(w => w.DbId, w => w);

					foreach (var action in list)
					{
						// Actions with no warning id, or whose warning is not in the manager, get
						// no entry in actionsDict.
						if (action.DbWarningId != null && warnings.TryGetValue(action.DbWarningId, out var warning))
						{
							actionsDict.Add(action, warning);
						}
					}
				}
			}
			catch (Exception e)
			{
				// The local from the try block is out of scope here, so this resets the field and
				// the pager collapses to one page.
				totalCount = 0;
				if (ReportStateContainer.IsPVSMapLoaded)
				{
					// Only database loads raise an alert; failures on the local report are dropped
					// silently.
					await dialogService.AlertIfError(e);
				}
			}
			finally
			{
				await loadingCircle.Hide();
			}
		}

		private async Task OnSelectShowStatus()
		{
			showStatus = !showStatus;
			await OnSearchStringChanged(searchString);
		}

		private async Task OnSelectShowSeverity()
		{
			showSeverity = !showSeverity;
			await OnSearchStringChanged(searchString);
		}

		private void OnClickWarning(AtlasWarning warning)
		{
			ReportStateContainer.OpenReportView();
			WarningsManager.FindWarning(warning.DefaultOrder);
		}

		private async Task OnSearchStringChanged(string value)
		{
			this.searchString = value;
			await OnPageSelectedChanged(1);
		}

		private async Task<(List<WarningAction> list, int totalCount)> LoadData()
		{
			if (!ReportStateContainer.IsPVSMapLoaded)
			{
				return await LoadDataFromLocalReport();
			}

			return await LoadDataFromPVSMap();
		}

		private async Task<(List<WarningAction> list, int totalCount)> LoadDataFromLocalReport()
		{
			List<string> filteredWarnings = new();
			if (!string.IsNullOrWhiteSpace(searchString))
			{
				// Collects the ids of warnings whose Code contains the search text, ignoring case.
				// Every action of such a warning can then match the search.
				filteredWarnings = WarningsManager.Warnings
					.Where(w => w.Code.Contains(searchString, StringComparison.OrdinalIgnoreCase))
					.Select(w => w.DbId)
					.ToList();
			}

			// Deleted actions are excluded, and the shared filter expression is compiled for
			// in-memory use.
			List<WarningAction> list = WarningsManager.Warnings
				.SelectMany(w => w.Actions.Where(a => !a.State.Equals(EntityStateType.Deleted)))
				.Where(GetWhereQuery(filteredWarnings).Compile())
				.ToList();

			// Newest first; page 2 skips 50 rows and takes the next 50, while the returned total
			// counts all filtered rows.
			var pageList = list
				.OrderByDescending(a => a.Date)
				.Skip((currentPage - 1) * _rowsPerPage)
				.Take(_rowsPerPage)
				.ToList();

			return (pageList, list.Count);
		}

		private async Task<(List<WarningAction> list, int totalCount)> LoadDataFromPVSMap()
		{
			// A new context is opened for every load and disposed in the finally block.
			DbContext context = DbContext.Create(ReportStateContainer.PVSReportFilePath, true);

			try
			{
				if (context == null)
				{
					throw new AtlasError(string.Format(localizer.EVBENORMap_Loading_DbCannotInitialized, localizer.EVBENOR_Studio_Map));
				}

				var (list, totalCount, ex) = await dbAtlasAsyncService.LoadActionsPage(context, _rowsPerPage, currentPage, searchString, GetWhereQuery);

				if (ex != null)
				{
					// Errors the service returns are rethrown so OnPageSelectedChanged reports
					// them like any other failure.
					throw ex;
				}

				return (list, totalCount);
			}
			finally
			{
				if (context != null)
				{
					await context.DisposeAsync();
				}
			}
		}
		private Expression<Func<WarningAction, bool>> GetWhereQuery(IReadOnlyList<string>? warningIds)
		{
			// With no search text only the type toggles apply, and comment actions are always
			// kept.
			if (string.IsNullOrWhiteSpace(searchString))
			{
				return a =>
					a is WarningCommentAction ||
					(a is WarningSeverityAction && showSeverity) ||
					(a is WarningStatusAction && showStatus);
			}

			// Finds the statuses whose localized name contains the search text, so users can
			// search by the status name they see.
			var matchedStatuses = Enum.GetValues<WarningStatusType>()
				.Where(e => localizer.GetLocalizedWarningStatusType(e).Contains(searchString, StringComparison.OrdinalIgnoreCase))
				.ToList();

			// With search text, an action must pass the type toggles and also match a listed
			// warning id, contain the text in its author name ignoring case, or have a matched
			// status.
			return a =>
				(a is WarningCommentAction ||
					(a is WarningSeverityAction && showSeverity) ||
					(a is WarningStatusAction && showStatus)
					) &&
				(warningIds.Contains(a.DbWarningId) ||
				a.Author.ToLower().Contains(searchString.ToLower()) ||
				(a is WarningStatusAction && matchedStatuses.Contains(((WarningStatusAction)a).Status)));
		}

		void IDisposable.Dispose()
		{
			userContainer.LanguageChanged -= OnEventNeedRender;
			WarningsManager.WarningsUpdated -= OnWarningsUpdated;
			WarningsManager.WarningsReplaced -= OnWarningsReplaced;
		}
	}
}
