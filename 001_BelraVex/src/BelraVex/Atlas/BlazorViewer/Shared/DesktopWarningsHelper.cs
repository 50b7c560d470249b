/*
 * Decides how unsaved warning changes are written to a map file and runs that save through
 * dialogs, a loading overlay and the map manager. CheckChanges and SavePVSMap both go through
 * SaveEVBENORMapInternal. It either updates the loaded map in place (UpdateEVBENORMap) or writes a
 * new file (CreateEVBENORMap, then CreateEVBENORMapInternal), which first checks file paths and
 * can reload the result. The cascaded report state, warnings manager and workspace containers are
 * read throughout and changed after a save. Results are bool?: true means done or nothing to do,
 * null means aborted or failed, and false is passed through from a confirmation dialog.
 */
using System.Linq.Expressions;

using Microsoft.AspNetCore.Components;

using MudBlazor;

using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;
using BelraVex.Atlas.BlazorViewer.Components;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;

namespace BelraVex.Atlas.BlazorViewer.Shared
{
	public class DesktopWarningsHelper : WarningsHelperBase
	{
		[Inject]
		private AtlasLocalizationProvider localizer { get; set; } = null!;

		[Inject]
		private IViewerUserContainer viewerUserContainer { get; set; } = null!;

		[Inject]
		private IOSInteractiveProvider osInteractiveProvider { get; set; } = null!;

		[Inject]
		private PVSMapManager evbenorMapManager { get; set; } = null!;

		[Inject]
		private AtlasDialogService dialogService { get; set; } = null!;

		/// <summary>
		/// Cascaded from a parent component; the save paths read warnings and paths from these
		/// containers and set the app mode and map path on them after a save.
		/// </summary>
		[CascadingParameter]
		public IWorkspaceContainer WorkspaceContainer { get; set; } = null!;

		[CascadingParameter]
		public IReportStateContainer ReportStateContainer { get; set; } = null!;

		[CascadingParameter]
		public WarningsManager WarningsManager { get; set; } = null!;

		/// <summary>
		/// Builds the message for a source tree root that is not set. The string argument is
		/// discarded, so callers pass string.Empty.
		/// </summary>
		private RenderFragment<string> SaveErrorFragmentSetUpSourceTreeRoot
			=> _ => builder =>
			{
				builder.OpenComponent<MudText>(0);
				builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
				{
					// The map name fills the first localized part, and the bold, highlighted term
					// sits between the two parts.
					content.AddContent(2, string.Format(localizer.Dialog_WarningsChanges_EmptySourceTreeRoot_p1, localizer.EVBENOR_Studio_Map));
					content.AddContent(3, " ");
					content.OpenElement(4, "b");
					content.AddAttribute(5, "class", "highlighted-text-primary");
					content.AddContent(6, localizer.SourceTreeRoot);
					content.CloseElement();
					content.AddContent(7, " ");
					content.AddContent(8, localizer.Dialog_WarningsChanges_EmptySourceTreeRoot_p2);
				}));
				builder.CloseComponent();
			};

		/// <summary>
		/// Same pattern as above, but the highlighted term appears twice, between three localized
		/// parts. Its sequence numbers continue from the other fragment.
		/// </summary>
		private RenderFragment<string> SaveErrorFragmentIncorrectSourceTreeRoot
			=> _ => builder =>
			{
				builder.OpenComponent<MudText>(9);
				builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
				{
					content.AddContent(11, string.Format(localizer.Dialog_WarningsChanges_IncorrectSourceTreeRoot_p1, localizer.EVBENOR_Studio_Map));
					content.AddContent(12, " ");
					content.OpenElement(13, "b");
					content.AddAttribute(14, "class", "highlighted-text-primary");
					content.AddContent(15, localizer.SourceTreeRoot);
					content.CloseElement();
					content.AddContent(16, localizer.Dialog_WarningsChanges_IncorrectSourceTreeRoot_p2);
					content.AddContent(17, " ");
					content.OpenElement(18, "b");
					content.AddAttribute(19, "class", "highlighted-text-primary");
					content.AddContent(20, localizer.SourceTreeRoot);
					content.CloseElement();
					content.AddContent(21, localizer.Dialog_WarningsChanges_IncorrectSourceTreeRoot_p3);
				}));
				builder.CloseComponent();
			};

		/// <summary>
		/// Returns true at once when there are no changes. A cancelled dialog also returns true, so
		/// the caller goes on without saving.
		/// </summary>
		public override async Task<bool?> CheckChanges(bool setMetaData = false)
		{
			if (!WarningsManager.WarningsHasChanges)
			{
				return true;
			}

			GridSaveOption option;

			// With no map loaded, the save-as dialog returns both a confirmation and a save
			// option. With a map loaded, only a confirmation is asked and the option is fixed to
			// JustSave, so the open map is updated.
			if (!ReportStateContainer.IsPVSMapLoaded)
			{
				var reply = await dialogService.Request<EVBENORLogSaveAsDialog>(new DialogParameters<EVBENORLogSaveAsDialog>
				{
					{ x => x.ReportStateContainer, ReportStateContainer }
				});

				// A reply whose data is not the expected tuple is handled like a cancel.
				if (reply.Canceled || reply.Data is not ValueTuple<bool?, GridSaveOption> data)
				{
					return true;
				}

				// A false or null confirmation is returned unchanged to the caller.
				if (data.Item1 is not true)
				{
					return data.Item1;
				}

				option = data.Item2;
			}
			else
			{
				var reply = await dialogService.Request<EVBENORMapSaveDialog>();
				if (reply.Canceled)
				{
					return true;
				}

				var confirmed = (bool?)reply.Data;
				if (confirmed is not true)
				{
					return confirmed;
				}

				option = GridSaveOption.JustSave;
			}

			// The file is not reloaded here; setMetaData decides whether the mode and path are
			// still recorded.
			return await SaveEVBENORMapInternal(
				option,
				false,
				setMetaData);
		}

		/// <summary>
		/// Only option is used, and the saved file is always reloaded afterwards.
		/// </summary>
		public override async Task<bool?> SavePVSMap(GridSaveOption option,
			bool savingFromMarkup,
			Func<Task<Exception?>>? preSaveFunc = null)
		{
			return await SaveEVBENORMapInternal(option, true, false);
		}

		public override async Task<bool> AskToOpenSettingsTab(RenderFragment<string> messageFragment, string arg)
		{
			var reply = await dialogService.Request<AskOpenSettingsDialog>(new DialogParameters<AskOpenSettingsDialog>
			{
				{ x => x.TextFragment, messageFragment(arg) }
			});

			// True when the user accepted opening settings rather than cancelling.
			return !reply.Canceled;
		}

		private async Task<bool?> SaveEVBENORMapInternal(
			GridSaveOption option,
			bool loadAfterSaving,
			bool setMetaData)
		{
			// JustSave updates the open map, JustWarnings asks for a new file, and any other
			// option builds a workspace-based map.
			if (option.Equals(GridSaveOption.JustSave))
			{
				// With no map loaded there is nothing to update, so this counts as success.
				if (!ReportStateContainer.IsPVSMapLoaded)
				{
					return true;
				}

				// ReSharper disable once ConvertIfToOrExpression
				if (!File.Exists(ReportStateContainer.PVSReportFilePath))
				{
					// If the loaded map's file is gone from disk, it is written again in full at
					// the same path instead of being updated.
					return await CreateEVBENORMapInternal(
						option,
						AppDataMode.WarningsOnly,
						ReportStateContainer.PVSReportFilePath,
						loadAfterSaving,
						setMetaData,
						ReportStateContainer.GetCurrentSourceTreeRoot(),
						WorkspaceContainer.WorkspaceItems);
				}

				return await UpdateEVBENORMap();
			}

			if (option.Equals(GridSaveOption.JustWarnings))
			{
				return await CreateEVBENORMap(
					option,
					AppDataMode.WarningsOnly,
					loadAfterSaving,
					setMetaData,
					ReportStateContainer.GetCurrentSourceTreeRoot());
			}

			/*
			If "from workspace" option is enabled - we do not care about source tree root
			and do not need to find the source files - we only need to save the workspace!
			*/
			if (viewerUserContainer.WorkspaceAsSourceTreeRoot)
			{
				// A null workspace is reported and aborts with null.
				if (WorkspaceContainer.WorkspaceItems == null)
				{
					await dialogService.Alert(
						string.Empty,
						string.Format(localizer.Dialog_WarningsChanges_EmptyWorkspace, localizer.Workspace));
					return null;
				}

				return await CreateEVBENORMap(
					option,
					AppDataMode.WarningsWorkspace,
					loadAfterSaving,
					setMetaData,
					WorkspaceContainer.WorkspacePath,
					WorkspaceContainer.WorkspaceItems);
			}

			// If using source tree root

			if (string.IsNullOrEmpty(ReportStateContainer.SettingsSourceTreeRoot))
			{
				// Returns null whatever the user answers, because the save cannot go on without a
				// root.
				await AskToOpenSettingsTab(SaveErrorFragmentSetUpSourceTreeRoot, string.Empty);
				return null;
			}

			// The path is asked for before the source tree is scanned, so a cancel here costs no
			// work.
			var path = await OpenSaveEVBENORMapDialog();
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			var loadingParameters = CreateCommonLoadingParameters();
			// Cancel stays disabled while the tree is built because that call gets no token. It is
			// re-enabled once the save, which takes the token, starts.
			loadingParameters.DisableCancelButton();
			await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
			{
				Visible = true,
				Parameters = loadingParameters
			});

			var (workspaceItems, workspaceItemsError) = WorkspaceTreeBuilder.BuildTreeByExtensions<WorkspaceViewItem>(
				ReportStateContainer.GetCurrentSourceTreeRoot(),
				AtlasConsts.CodeWorkspaceExtensions);

			// An error or a null tree means the configured root is unusable, so the overlay is
			// hidden before the settings prompt.
			if (workspaceItemsError is not null || workspaceItems is null)
			{
				await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = false });
				await AskToOpenSettingsTab(SaveErrorFragmentIncorrectSourceTreeRoot, string.Empty);
				return null;
			}

			loadingParameters.EnableCancelButton();
			// Passing loadingParameters tells CreateEVBENORMapInternal to reuse this overlay
			// instead of showing its own.
			var success = await CreateEVBENORMapInternal(
				option,
				AppDataMode.WarningsWorkspace,
				path,
				loadAfterSaving,
				setMetaData,
				ReportStateContainer.GetCurrentSourceTreeRoot(),
				workspaceItems,
				loadingParameters);
			await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = false });

			return success;
		}

		private async Task<bool?> CreateEVBENORMap(
			GridSaveOption option,
			AppDataMode mode,
			bool loadAfterSaving,
			bool setMetaData,
			string workspaceRootPath = "",
			IEnumerable<WorkspaceViewItem>? workspaceItems = null)
		{
			// An empty or null path (dialog dismissed) aborts with null.
			var path = await OpenSaveEVBENORMapDialog();
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			return await CreateEVBENORMapInternal(
				option,
				mode,
				path,
				loadAfterSaving,
				setMetaData,
				workspaceRootPath,
				workspaceItems);
		}

		private async Task<bool?> UpdateEVBENORMap()
		{
			// A null warnings list means there is nothing to update, so this counts as success.
			if (WarningsManager.Warnings == null)
			{
				return true;
			}

			var loadingParameters = CreateCommonLoadingParameters(localizer.EVBENORMap_Saving_ActionInfo);

			// This query is lazy, so Count, Update and the later loops each apply the filter again
			// to the warnings' current state.
			var warningsToUpdate = WarningsManager.Warnings.Where(r => !r.State.Equals(EntityStateType.Unchanged)
				|| r.ActionsStateChanged);

			var warningsToUpdateCount = warningsToUpdate.Count();
			// The overlay is shown only for two or more warnings; one edited warning saves without
			// it.
			var showLoadingFlag = warningsToUpdateCount > 1;

			if (showLoadingFlag)
			{
				await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
				{
					Visible = true,
					Parameters = loadingParameters
				});
			}

			var error = await evbenorMapManager.Update(
				ReportStateContainer,
				warningsToUpdate,
				loadingParameters,
				loadingParameters.TokenSource.Token);

			// When the alert result reports a cancel, every pending warning is reverted and
			// listeners are notified so the grid redraws. Otherwise the warnings are marked as
			// saved.
			var cancelledByUser = await dialogService.AlertIfError(error);

			if (cancelledByUser)
			{
				loadingParameters.ChangeText(localizer.EVBENORMap_Cancelling_ActionInfo);

				foreach (var warning in warningsToUpdate)
				{
					warning.RevertChanges();
				}

				WarningsManager.NotifyWarningsUpdated();
			}
			else
			{
				warningsToUpdate.SetWarningsStateAfterSaving();
			}

			if (showLoadingFlag)
			{
				await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
				{
					Visible = false
				});
			}

			// Any error, a cancel included, gives null.
			return error is null ? true : null;
		}

		private async Task<bool?> CreateEVBENORMapInternal(
			GridSaveOption option,
			AppDataMode mode,
			string filePath,
			bool loadAfterSaving,
			bool setMetaData,
			string workspaceRootPath = "",
			IEnumerable<WorkspaceViewItem>? workspaceItems = null,
			LoadingCircleParameters? loadingParameters = null)
		{
			// Path validation runs first; if the user backs out of the path report, nothing is
			// written.
			if (await CheckFilePaths(option) is not true)
			{
				return null;
			}

			// This method owns the overlay only when the caller gave no parameters.
			var showLoadingFlag = loadingParameters is null;
			loadingParameters ??= CreateCommonLoadingParameters();
			Exception? exception = null;

			if (showLoadingFlag)
			{
				await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
				{
					Visible = true,
					Parameters = loadingParameters
				});
			}

			// The save runs on a pool thread and its exception is captured through the closure.
			await Task.Run(
				async () =>
				{
					exception = await evbenorMapManager.Save(
						ReportStateContainer,
						WarningsManager,
						mode,
						filePath,
						workspaceRootPath,
						workspaceItems,
						loadingParameters,
						loadingParameters.TokenSource.Token);
				});

			// Hidden unconditionally, even when the overlay belongs to the caller.
			await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs
			{
				Visible = false
			});

			var cancelledByUser = await dialogService.AlertIfError(exception);

			// After a save that was not cancelled, the written file is either reloaded, or only
			// its mode and path are recorded when setMetaData is set.
			if (!cancelledByUser)
			{
				if (loadAfterSaving)
				{
					var newLoadingParameters = CreateCommonLoadingParameters(
						string.Format(localizer.Loading_File_ActionInfo, Path.GetFileName(filePath)));
					await ReportStateContainer.ChangeAppLoadingCircle(
						new AppLoadingCircleArgs
						{
							Visible = true,
							Parameters = newLoadingParameters
						});

					var success = false;

					// The load's exception overwrites the save's, so the final result reflects the
					// reload.
					await Task.Run(async () =>
					{
						(success, exception) = await evbenorMapManager.Load(
							WorkspaceContainer,
							ReportStateContainer,
							WarningsManager,
							filePath,
							true,
							null,
							MigrationOption.AutoMigrate,
							"",
							newLoadingParameters,
							newLoadingParameters.TokenSource.Token);
					});

					await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs { Visible = false });

					// Cancelling the reload still returns true, since the file was already saved.
					if (exception is OperationCanceledException)
					{
						return true;
					}

					if (success)
					{
						// Switching mode and path only after a successful load keeps the app
						// pointing at the previous map if loading fails.
						ReportStateContainer.ChangeAppDataMode(mode);
						ReportStateContainer.ChangePVSReportFilePath(filePath, string.Empty);
					}
					else
					{
						await dialogService.Alert(
							string.Empty,
							string.Format(localizer.Dialog_WarningsChanges_OpenErrorAfterSaving, localizer.EVBENOR_Studio_Map));
					}
				}
				else if (setMetaData)
				{
					ReportStateContainer.ChangeAppDataMode(mode);
					ReportStateContainer.ChangePVSReportFilePath(filePath, string.Empty);
				}
			}

			return exception is null ? true : null;
		}

		/// <summary>
		/// Collects each distinct normalized file path once and checks whether it exists (only for
		/// WithSourceFiles) and whether it lies under the source tree root. Totals count every
		/// failing path, but only up to the configured maximum are kept as samples.
		/// </summary>
		private async Task<bool?> CheckFilePaths(GridSaveOption option)
		{
			var okPathsCount = 0;
			var notFilesCount = 0;
			var notSourceTreeRootCount = 0;
			var errorPaths = new List<string>();
			var errorSTRPaths = new List<string>();

			var checkedPaths = new HashSet<string>();
			var basePath = ReportStateContainer.GetCurrentBasePath();
			// If the root is null or empty, it becomes "" and StartsWith("") is always true, so
			// the root check never fails.
			var sourceTreeRoot = ReportStateContainer.GetCurrentSourceTreeRoot().NormalizePath() ?? string.Empty;

			foreach (var warning in WarningsManager.Warnings!)
			{
				foreach (var position in warning.Positions)
				{
					var normalized = position.GetNormalizedFilePath(sourceTreeRoot, basePath);
					// A path shared by several positions is counted only on its first occurrence.
					if (!checkedPaths.Add(normalized))
					{
						continue;
					}

					var hasError = false;

					if (option.Equals(GridSaveOption.WithSourceFiles) && !File.Exists(normalized))
					{
						hasError = true;
						++notFilesCount;

						if (errorPaths.Count < ViewerConsts.EVBENORMapSavingMaxFileNotFoundErrorsCount)
						{
							errorPaths.Add(normalized);
						}
					}

					// ReSharper disable once InvertIf
					if (!normalized.StartsWith(sourceTreeRoot))
					{
						hasError = true;
						++notSourceTreeRootCount;

						if (errorSTRPaths.Count < ViewerConsts.EVBENORMapSavingMaxFileNotFoundErrorsCount)
						{
							errorSTRPaths.Add(normalized);
						}
					}

					// A path counts as OK only when it passes both checks. For example, paths a
					// (fine), b (missing) and c (missing and outside the root) give notFilesCount
					// 2, notSourceTreeRootCount 1 and okPathsCount 1.
					if (!hasError)
					{
						++okPathsCount;
					}
				}
			}

			// The report dialog appears only when something failed; cancelling it aborts with
			// null.
			if (notFilesCount > 0 || notSourceTreeRootCount > 0)
			{
				var reply = await dialogService.Request<EVBENORLogSavingFilesNotFound>(
					new DialogParameters<EVBENORLogSavingFilesNotFound>
					{
						{ x => x.ErrorPaths, errorPaths },
						{ x => x.ErrorSTRPaths, errorSTRPaths },
						{ x => x.TotalErrorPathsCount, notFilesCount },
						{ x => x.TotalErrorSTRPathsCount, notSourceTreeRootCount },
						{ x => x.OkPathsCount, okPathsCount },
						{ x => x.ReportStateContainer, ReportStateContainer }
					});

				if (reply.Canceled)
				{
					return null;
				}
			}

			return true;
		}

		private LoadingCircleParameters CreateCommonLoadingParameters(string text = "")
		{
			// An empty text falls back to the "creating" message.
			if (string.IsNullOrEmpty(text))
			{
				text = localizer.EVBENORMap_Creating_ActionInfo;
			}

			return new LoadingCircleParameters
			{
				Text = text,
				CancelButton = localizer.Button_Cancel,
				CancelText = localizer.Loading_Cancel_Snack_ActionInfo,
				TokenSource = new CancellationTokenSource()
			};
		}

		private async Task<string> OpenSaveEVBENORMapDialog()
		{
			// The filter extension is given without its leading dot. The suggested name is the
			// current report file's name with the map extension.
			var filters = new List<(string[], string)>([(new[] { AtlasConsts.PVSMapExtension.Trim('.') }, "EVBENOR-Studio Map files")]);

			return await osInteractiveProvider.SelectSaveFile(
				filters,
				Path.ChangeExtension(Path.GetFileNameWithoutExtension(ReportStateContainer.PVSReportFilePath),
					AtlasConsts.PVSMapExtension));
		}
	}
}
