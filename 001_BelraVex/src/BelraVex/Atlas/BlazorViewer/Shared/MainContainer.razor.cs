/*
 * Wraps the page content and adds a warnings helper after it, then restores the user's last
 * session after the first render. Opening the stored report map runs on the thread pool behind a
 * cancellable loading circle. On failure it asks about or reports the error, then opens the stored
 * workspace, which may reopen the report file or restore tabs. When the startup steps end without
 * an early return, the workspace panel is opened. The warnings helper is registered as a listener
 * only after that.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using Microsoft.AspNetCore.Components.Rendering;
using BelraVex.Atlas.BlazorViewer.Shared;

namespace BelraVex.Atlas.BlazorViewer.Shared;

public class MainContainer : ComponentBase
{
    /// <summary>
    /// Set by the reference capture in BuildRenderTree; it is only valid after the first render,
    /// which is why it is used from OnAfterRenderAsync.
    /// </summary>
    private DesktopWarningsHelper warningsHelper = null!;

    [Inject] private AtlasLocalizationProvider localizer { get; set; } = null!;
    [Inject] private IViewerUserContainer viewerUserContainer { get; set; } = null!;
    [Inject] private IScopeAppService scopeAppService { get; set; } = null!;
    [Inject] private PVSMapManager evbenorMapManager { get; set; } = null!;
    [Inject] private AtlasDialogService dialogService { get; set; } = null!;
    [Inject] private AtlasSnackbar snackbar { get; set; } = null!;

    [CascadingParameter] public IReportStateContainer ReportStateContainer { get; set; } = null!;
    [CascadingParameter] public IWorkspaceContainer WorkspaceContainer { get; set; } = null!;
    [CascadingParameter] public WarningsManager WarningsManager { get; set; } = null!;
    [Parameter] public RenderFragment ChildContent { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
        builder.AddMarkupContent(1, "\r\n\r\n");
        builder.OpenComponent<DesktopWarningsHelper>(2);
        // The capture runs when the child component is created, so by the first OnAfterRenderAsync
        // the field holds the rendered instance.
        builder.AddComponentReferenceCapture(3, value => warningsHelper = (DesktopWarningsHelper)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each fragment getter builds a new delegate, so localized strings are read when the dialog
    /// renders, not when the component is created. Sequence numbers restart per fragment because
    /// each is a separate render tree.
    /// </summary>
    private RenderFragment<string> ErrorWorkspaceOpenFragment => (message => builder =>
    {
        builder.OpenComponent<MudBlazor.MudText>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(builder2 =>
        {
            // The workspace term is passed as the format argument, so one template serves any
            // localized name for workspace.
            builder2.AddContent(2, string.Format(localizer.Dialog_OpenEvent_InvalidWorkspace_p1, localizer.Workspace));
            builder2.AddMarkupContent(3, "<br>");
            builder2.AddContent(4, message);
            builder2.AddMarkupContent(5, "<br>");
            builder2.AddContent(6, string.Format(localizer.Dialog_OpenEvent_InvalidWorkspace_p3, localizer.Workspace));
        }));
        builder.CloseComponent();
    });

    /// <summary>
    /// Used when the workspace directory is missing: shows the path in bold instead of an exception
    /// message.
    /// </summary>
    private RenderFragment<string> ErrorWorkspaceOpenFragmentNotFound => (path => builder =>
    {
        builder.OpenComponent<MudBlazor.MudText>(7);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(builder2 =>
        {
            builder2.AddContent(9, string.Format(localizer.Dialog_OpenEvent_InvalidWorkspace_p1, localizer.Workspace));
            builder2.AddContent(10, " ");
            builder2.OpenElement(11, "b");
            builder2.AddContent(12, path);
            builder2.CloseElement();
            builder2.AddContent(13, " ");
            builder2.AddContent(14, localizer.Dialog_OpenEvent_InvalidWorkspace_p2);
            builder2.AddMarkupContent(15, "<br>");
            builder2.AddContent(16, string.Format(localizer.Dialog_OpenEvent_InvalidWorkspace_p3, localizer.Workspace));
        }));
        builder.CloseComponent();
    });

    private RenderFragment<string> ErrorEVBENORMapOpenFragment => (path => builder =>
    {
        builder.OpenComponent<MudBlazor.MudText>(17);
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(builder2 =>
        {
            builder2.AddContent(19, string.Format(localizer.Dialog_OpenEvent_InvalidEVBENORMap_p1, localizer.EVBENOR_Studio_Map));
            builder2.AddContent(20, " ");
            builder2.OpenElement(21, "b");
            builder2.AddContent(22, path);
            builder2.CloseElement();
            builder2.AddContent(23, " ");
            builder2.AddContent(24, localizer.Dialog_OpenEvent_InvalidEVBENORMap_p2);
        }));
        builder.CloseComponent();
    });

    /// <summary>
    /// Used when loading the map threw: names the file in bold and asks whether to open the
    /// workspace instead.
    /// </summary>
    private RenderFragment<string> ErrorEVBENORMapOpenNotFoundAskWorkspaceFragment => (path =>
    {
        return builder =>
        {
            builder.OpenComponent<MudBlazor.MudText>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.AddContent(2, string.Format(localizer.Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p1, localizer.EVBENOR_Studio_Map));
                builder2.AddContent(3, " ");
                builder2.OpenElement(4, "b");
                builder2.AddContent(5, path);
                builder2.CloseElement();
                builder2.AddContent(6, " ");
                builder2.AddContent(7, localizer.Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p2);
                builder2.AddMarkupContent(8, "<br>");
                builder2.AddContent(9, localizer.Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p3);
                builder2.AddContent(10, " ");
                builder2.OpenElement(11, "b");
                builder2.AddContent(12, localizer.Workspace);
                builder2.CloseElement();
                builder2.AddContent(13, localizer.Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p4);
            }));
            builder.CloseComponent();
        };
    });

    /// <summary>
    /// Used when the map load reported failure with no exception, so there is no file detail to
    /// show, only the offer to open the workspace.
    /// </summary>
    private RenderFragment ErrorEVBENORMapOpenAskWorkspaceFragment => (builder =>
        {
            builder.OpenComponent<MudBlazor.MudText>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.AddContent(2, localizer.Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p3);
                builder2.AddContent(3, " ");
                builder2.OpenElement(4, "b");
                builder2.AddContent(5, localizer.Workspace);
                builder2.CloseElement();
                builder2.AddContent(6, localizer.Dialog_OpenEvent_InvalidEVBENORMap_OpenWorkspace_p4);
            }));
            builder.CloseComponent();
        }
    );

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Startup restore must run once; later renders would repeat loading and dialogs.
        if (!firstRender)
            return;

        viewerUserContainer.MacOS = OperatingSystem.IsMacOS();

        await ApplyUserSettings();

        // Registered after settings are applied, so warnings raised during the startup load do not
        // reach the helper through this listener.
        await scopeAppService.AddListeners(warningsHelper);
    }

    /// <summary>
    /// If the work environment with the EVBENOR Studio Map has been created, apply the settings  
    /// </summary>
    private async Task ApplyUserSettings()
    {
        // Nothing was stored from a previous session, so neither the map nor the workspace is
        // restored and the panel is not opened.
        if (string.IsNullOrEmpty(WorkspaceContainer.WorkspacePath) &&
            string.IsNullOrEmpty(ReportStateContainer.PVSReportFilePath))
            return;

        if (ReportStateContainer.IsPVSMapLoaded && !string.IsNullOrEmpty(ReportStateContainer.PVSReportFilePath))
        {
            var success = false;
            Exception? error = null;

            var loadingParameters = new LoadingCircleParameters()
            {
                Text = string.Format(localizer.Loading_File_ActionInfo,
                    Path.GetFileName(ReportStateContainer.GetCurrentPVSReportDisplayValue())),
                TokenSource = new CancellationTokenSource(),
                CancelButton = localizer.Button_Cancel,
                CancelText = localizer.Loading_Cancel_Snack_ActionInfo
            };

            await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs()
                { Visible = true, Parameters = loadingParameters });

            // The tuple assignment writes the captured locals inside the lambda; they are read
            // only after the await, when the assignment has completed.
            await Task.Run(async () => (success, error) = await evbenorMapManager.Load(WorkspaceContainer,
                ReportStateContainer,
                WarningsManager, ReportStateContainer.PVSReportFilePath, bySettings: true, loadingParameters: loadingParameters,
                token: loadingParameters.TokenSource.Token));

            await ReportStateContainer.ChangeAppLoadingCircle(new AppLoadingCircleArgs()
                { Visible = false });

            // A successful map load ends startup here, skipping workspace opening and the panel.
            if (error == null && success)
                return;

            // The file path is read before the app state is reset, so the dialogs below can still
            // name it.
            var file = ReportStateContainer.PVSReportFilePath;

            ReportStateContainer.ChangeAppDataMode(AppDataMode.None);
            WarningsManager.ReplaceWarnings(new WarningsLoadingArgs());

            // Cancellation is treated as a user choice: tabs are cleared and no dialog is shown.
            if (error is OperationCanceledException)
            {
                ReportStateContainer.ClearReportTabs();
                return;
            }
            else
            {
                RenderFragment renderFragment;
                if (error == null)
                {
                    renderFragment = ErrorEVBENORMapOpenAskWorkspaceFragment;
                }
                else
                {
                    renderFragment = ErrorEVBENORMapOpenNotFoundAskWorkspaceFragment.Invoke(file!);
                }

                // With a stored workspace, confirming keeps its path, so the workspace block below
                // opens it; declining clears the path, so that block is skipped and the panel
                // opens.
                if (!string.IsNullOrEmpty(WorkspaceContainer.WorkspacePath))
                {
                    var confirmed = await dialogService.Confirm(string.Empty, renderFragment,
                        localizer.Button_Open,
                        localizer.Button_Cancel, true);
                    if (!confirmed)
                        WorkspaceContainer.ChangeWorkspacePath(null);
                }
                else
                {
                    // With no workspace to fall back on, only an alert is shown, and control
                    // continues to the panel-opening step at the end.
                    await dialogService.Alert(string.Empty,ErrorEVBENORMapOpenFragment.Invoke(file!), localizer.Button_Close);
                }
            }
        }

        //Checks the work environment to open it at the startup
        if (!string.IsNullOrEmpty(WorkspaceContainer.WorkspacePath))
        {
            var workspacePath = WorkspaceContainer.WorkspacePath;

            // ChangeWorkspace returns an exception instead of throwing; null means the workspace
            // opened.
            var error = WorkspaceContainer.ChangeWorkspace(snackbar, workspacePath,
                localizer.GetWorkspaceSuccessfulLoadingSnack());

            if (error == null)
            {
                ReportStateContainer.ChangeAppDataMode(AppDataMode.None);

                if (!string.IsNullOrWhiteSpace(ReportStateContainer.PVSReportFilePath))
                {
                    // The stored report file is reopened through the workspace with BySettings
                    // set, and startup ends without opening the panel.
                    WorkspaceContainer.ChangeWorkspaceFile(new WorkspaceFileArgs()
                        { FilePath = ReportStateContainer.PVSReportFilePath, BySettings = true });
                    return;
                }
            }
            else
            {
                // Both stored paths are cleared, so a broken workspace is not retried.
                WorkspaceContainer.ChangeWorkspacePath(null);
                ReportStateContainer.ChangePVSReportFilePath(null);

                // A missing directory shows the path; any other error shows its message.
                var renderFragment = error is DirectoryNotFoundException
                    ? ErrorWorkspaceOpenFragmentNotFound.Invoke(workspacePath!)
                    : ErrorWorkspaceOpenFragment.Invoke(error.Message);
                await dialogService.Alert(string.Empty,renderFragment, localizer.Button_Close);
            }

            // Set the reports path to the Navigation Tree  
            if (ReportStateContainer.ReportTabs.Any())
            {
                // Stored tabs are restored instead of opening the panel; this also runs after a
                // failed workspace open if tabs remain.
                ReportStateContainer.ApplyUserSettingsTabs();
                return;
            }
        }
        // open the work environment panel, if it was not opened before
        viewerUserContainer.ChangeWorkspacePanelOpen(true, false);
    }
}
