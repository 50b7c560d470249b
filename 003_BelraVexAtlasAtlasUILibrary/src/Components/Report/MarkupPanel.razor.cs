/*
 * Blazor code-behind for a panel that displays and edits the active warning. OnInitialized
 * subscribes to user, warnings-manager and report-state events, and disposal removes the same
 * handlers; each handler re-renders through InvokeAsync because events can arrive outside the
 * renderer's context. User actions change the current warning, then SaveFuncInternal persists it
 * through the parent's SaveFunc and broadcasts the change through WarningsManager. Comment edits
 * go through a modal dialog.
 */
using Microsoft.AspNetCore.Components;

using MudBlazor;

using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Components.Report.Dialogs;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Components.Report;

public partial class MarkupPanel: SmartRenderSetParameters, IAsyncDisposable
{
	/// <summary>
	/// Assigned only when WarningsManager replaces the active warning, so it is null until then or
	/// when that replacement is null.
	/// </summary>
	private AtlasWarning warning;

	[CascadingParameter]
	public required IReportStateContainer ReportStateContainer { get; set; }
	[CascadingParameter]
	public required WarningsManager WarningsManager { get; set; }

	[Parameter]
	public required Func<GridSaveOption, bool, Task<bool>> SaveFunc { get; set; }
	[Parameter]
	public required string ResizeAreaId { get; set; }
	[Parameter]
	public required string ResizerId { get; set; }

	private string UserName => userContainer.UserName;

	protected override void OnInitialized()
	{
		userContainer.LanguageChanged += OnEventNeedRender;
		userContainer.UserNameChanged += OnEventNeedRender;

		WarningsManager.WarningUpdated += OnWarningUpdated;
		WarningsManager.ActiveWarningReplaced += OnActiveWarningReplaced;

		ReportStateContainer.ReadOnlyChanged += OnEventNeedRender;
	}

	public async void OnActiveWarningReplaced(object? sender, AtlasWarning? newWarning)
	{
		warning = newWarning;
		await InvokeAsync(StateHasChanged);
		// The first render shows the new warning at once; the map refresh and second render follow
		// only when a non-null warning arrives while the map is loaded.
		if(newWarning is not null && ReportStateContainer.IsPVSMapLoaded)
		{
			await pvsmapManager.RefreshWarning(ReportStateContainer, newWarning);
			await InvokeAsync(StateHasChanged);
		}
	}

	public async void OnWarningUpdated(object? sender, AtlasWarning w)
	{
		// Skips notifications this panel raised itself in SaveFuncInternal and updates to any
		// warning other than the displayed one.
		if(sender != this && w == warning)
		{
			await InvokeAsync(StateHasChanged);
		}
	}

	public async void OnEventNeedRender(object? sender, EventArgs a)
	{
		await InvokeAsync(StateHasChanged);
	}

	#region Dialog

	private async Task OnClickCommentInfo(WarningCommentAction action)
	{
		string newComment = await EditCommentInDialog(action.Comment, action.CanManage(UserName));
		// An empty result means the dialog was cancelled or cleared; unchanged text is also
		// dropped, so neither case saves.
		if(string.IsNullOrWhiteSpace(newComment) || newComment == action.Comment) { return; }
		await ChangeComment(action, newComment);
	}
	private async Task OnClickActionDelete(WarningAction action)
	{
		// The action is removed before saving; on success the panel re-renders here, and
		// SaveFuncInternal already re-renders on failure.
		warning.RemoveAction(action);
		if(await SaveFuncInternal())
		{
			await InvokeAsync(StateHasChanged);
		}
	}

	private async Task<string> OnClickCommentInfoEdit(string comment)
	{
		return await EditCommentInDialog(comment, true);
	}

	private async Task OnClickChangeStatus(WarningStatusType type)
	{
		// Saves only when ChangeStatus returns true for this user.
		if(warning.ChangeStatus(type, UserName))
		{
			await SaveFuncInternal();
		}
	}
	private async Task OnClickChangeSeverity(WarningSeverityType type)
	{
		if(warning.ChangeSeverity(type, UserName))
		{
			await SaveFuncInternal();
		}
	}
	private async Task<bool> OnClickAddComment(string newComment)
	{
		// Returns false if the warning rejects the comment or the save fails.
		bool result = warning.AddComment(newComment, UserName);
		if(result)
		{
			result = await SaveFuncInternal();
		}
		return result;
	}
	private async Task<bool> ChangeComment(WarningCommentAction action, string newComment)
	{
		bool result = warning.ChangeComment(action, newComment, UserName);
		if(result)
		{
			result = await SaveFuncInternal();
		}
		return result;
	}

	private async Task<string> EditCommentInDialog(string comment, bool editable)
	{
		DialogParameters<WarningCommentDialog> parameters = new()
		{
			{ x => x.Comment, comment },
			{ x => x.Editable, editable }
		};
		DialogResult dialogResult = await dialogService.Request<WarningCommentDialog>(parameters, new DialogOptions { NoHeader = true, CloseOnEscapeKey = true });
		// A cancelled dialog or non-string data gives string.Empty, which OnClickCommentInfo
		// treats as no change.
		return !dialogResult.Canceled && dialogResult.Data is string resultData ? resultData : string.Empty;
	}
	#endregion
	private async Task<bool> SaveFuncInternal()
	{
		if(await SaveFunc(GridSaveOption.JustSave, true))
		{
			// Passing this as sender lets this panel's own OnWarningUpdated ignore the
			// notification.
			WarningsManager.NotifyWarningUpdated(this, warning);
			return true;
		}
		StateHasChanged();
		return false;
	}

	async ValueTask IAsyncDisposable.DisposeAsync()
	{
		// Removes exactly the handlers added in OnInitialized, so the cascaded services and user
		// container stop holding references to this component.
		userContainer.LanguageChanged -= OnEventNeedRender;
		userContainer.UserNameChanged -= OnEventNeedRender;

		WarningsManager.WarningUpdated -= OnWarningUpdated;
		WarningsManager.ActiveWarningReplaced -= OnActiveWarningReplaced;

		ReportStateContainer.ReadOnlyChanged -= OnEventNeedRender;
	}
}
