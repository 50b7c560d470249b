/*
 * Keeps the MudBlazor theme and the app-wide loading circle in step with shared services. On init
 * it subscribes to theme changes and to loading-circle events from the cascaded report state
 * container. After the first render it passes the rendered theme component to the theme provider
 * and applies the user's saved theme. On dispose it removes both handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Components;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

using BelraVex.Atlas.BlazorViewer.Services.JS;

namespace BelraVex.Atlas.BlazorViewer.Layout.General;

public partial class MainLayout : LayoutComponentBase, IDisposable
{
    [CascadingParameter]
    public IReportStateContainer ReportStateContainer { get; set; } = default!;

    [Inject]
    private AtlasLocalizationProvider localizer { get; set; } = default!;
    [Inject]
    private IUserContainer userContainer { get; set; } = default!;
    [Inject]
    private JsBeforeUnloadProvider jsBeforeUnloadProvider { get; set; } = default!;
    [Inject]
    private ThemeProvider themeProvider { get; set; } = default!;

    private MudThemeProvider? mudThemeProvider;
    private LayoutLoadingCircle? loadingCircle;

    protected override void OnInitialized()
    {
        themeProvider.OnChange += OnThemeChanged;
        ReportStateContainer.AppLoadingCircleChanged += OnAppLoadingCircleChanged;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The theme component reference is only set once rendering has happened, so the hand-off
        // and initial theme run here, once, after the first render.
        if (!firstRender)
            return;

        await themeProvider.Accept(mudThemeProvider!);
        themeProvider.SetTheme(userContainer.Theme);
    }

    private void ResetReportSettings()
    {
        ReportStateContainer.ResetReportSettings(true);
        jsBeforeUnloadProvider.ForceRefresh();
    }

    /// <summary>
    /// Event handlers return void, so this is async void; InvokeAsync moves the re-render onto the
    /// renderer's context, whichever thread raised the event.
    /// </summary>
    private async void OnThemeChanged(object? sender, EventArgs c)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The same LockerId is passed to Show and Hide, so each hide pairs with the caller's earlier
    /// show.
    /// </summary>
    private async void OnAppLoadingCircleChanged(object? sender, AppLoadingCircleArgs args)
    {
        if (args.Visible)
        {
            await loadingCircle!.Show(args.LockerId, args.Parameters);
        }
        else
        {
            await loadingCircle!.Hide(args.LockerId);
        }
    }

    /// <summary>
    /// Without unsubscribing, the services would keep references to this layout and call its
    /// handlers after disposal.
    /// </summary>
    void IDisposable.Dispose()
    {
        themeProvider.OnChange -= OnThemeChanged;
        ReportStateContainer.AppLoadingCircleChanged -= OnAppLoadingCircleChanged;
    }
}
