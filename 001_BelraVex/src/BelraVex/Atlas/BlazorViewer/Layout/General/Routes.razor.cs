/*
 * Creates and wires this component's own warnings manager, workspace container and report state
 * container, then loads user settings. If loading fails, it shows an error snack that needs user
 * interaction to dismiss. It then marks the component loaded, re-renders, and hands the report
 * state container to the scope app service.
 */
using Microsoft.AspNetCore.Components;

using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using BelraVex.Atlas.BlazorViewer.Services;

namespace BelraVex.Atlas.BlazorViewer.Layout.General;

public partial class Routes
{
    [Inject]
    private AtlasLocalizationProvider localizer { get; set; } = default!;
    [Inject]
    private IViewerUserContainer viewerUserContainer { get; set; } = default!;
    [Inject]
    private IScopeAppService scopeAppService { get; set; } = default!;
    [Inject]
    private AtlasSnackbar snackbar { get; set; } = default!;
    [Inject]
    private DesktopUserSettingsManager userSettingsManager { get; set; } = default!;

    private bool loaded;

    private IReportStateContainer reportStateContainer = default!;
    private IWorkspaceContainer workspaceContainer = default!;
    private WarningsManager warningsManager = default!;

    protected override void OnInitialized()
    {
        warningsManager = new WarningsManager();
        workspaceContainer = new DesktopWorkspaceContainer(userSettingsManager);
        // Built last because it takes the warnings manager and workspace container created above,
        // so all three share those instances.
        reportStateContainer = new DesktopReportStateContainer(warningsManager,
            userSettingsManager, viewerUserContainer, workspaceContainer);
    }

    protected override async Task OnParametersSetAsync()
    {
        var result = await userSettingsManager.Init();
        // A failed settings read does not stop startup; loading still completes after the error
        // snack.
        if (!result)
        {
            snackbar.AddErrorSnack(localizer.UserSettings_Snack_ReadingError, options => options.RequireInteraction = true);
        }

        loaded = true;
        await InvokeAsync(StateHasChanged);

        // Runs only after the re-render has been awaited.
        scopeAppService.Init(reportStateContainer);
    }
}
