/*
 * Configures and starts the desktop host. It registers Electron and the interactive server-side
 * Razor component pipeline, then the app's services, then builds the app, adds the HTTP middleware
 * and runs it until shutdown. ConfigureBuilderAndRun expects the args the builder was created
 * from, because they are forwarded to UseElectron. Scoped services live per Blazor circuit,
 * transient data-access and report services are new on each resolve, and singletons hold
 * process-wide OS and window access. Desktop-specific implementations are bound to the shared
 * library interfaces.
 */
namespace BelraVex.Atlas.BlazorViewer;

using ElectronNET.API;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MudBlazor.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Resources;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.JS;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using BelraVex.Atlas.BlazorViewer.Layout.General;
using BelraVex.Atlas.BlazorViewer.Services;
using BelraVex.Atlas.BlazorViewer.Services.JS;
using static BelraVex.Atlas.BlazorViewer.Classes.ElectronApp;

/// <summary>
/// Defines the <see cref="Startup" />.
/// </summary>
public static class Startup
{
    /// <summary>
    /// Configuration.
    /// </summary>
    /// <param name="builder">The builder.</param>
    /// <returns>A Task.</returns>
    public static async Task ConfigureBuilderAndRun(this WebApplicationBuilder builder, string[] args)
    {
        builder.Services.AddElectron();
        // ConfigureElectron comes from the statically imported ElectronApp class and is handed to
        // UseElectron as its setup callback.
        builder.WebHost.UseElectron(args, ConfigureElectron);
        builder.Services.AddRazorComponents()
            .AddInteractiveServerComponents();

        builder.Services.AddHttpClient();

        // Registration has to happen here, because the service collection becomes read-only once
        // Build runs.
        ConfigureServices(builder.Services);

        var app = builder.Build();

        // In development, exceptions are not routed to /Error and no HSTS header is sent.
        if (!app.Environment.IsDevelopment())
        {
            app.UseExceptionHandler("/Error");
            app.UseHsts();
        }

        app.UseHttpsRedirection();
        // Antiforgery sits after redirection and before the component endpoints are mapped,
        // because Razor component endpoints require this middleware.
        app.UseAntiforgery();

        app.MapStaticAssets();
        // App is the root component, and the server render mode runs components on the server over
        // a SignalR circuit.
        app.MapRazorComponents<Layout.General.App>().AddInteractiveServerRenderMode();
        await app.RunAsync();
    }

    private static void ConfigureServices(IServiceCollection services)
    {
        services.AddSignalR(e => {
            // Raises the per-message limit from SignalR's 32 KB default to 10,240,000 bytes (about
            // 9.8 MiB), so larger payloads sent from the browser over the circuit are accepted.
            e.MaximumReceiveMessageSize = 10_240_000;
        });

        services.AddMudServices(config =>
        {
            config.SnackbarConfiguration.PositionClass = MudBlazor.Defaults.Classes.Position.BottomCenter;
            config.SnackbarConfiguration.NewestOnTop = false;
            config.SnackbarConfiguration.ShowCloseIcon = true;
            // Durations are in milliseconds: a snackbar stays visible for 3 seconds with 100 ms
            // transitions, at most two are shown at once, and duplicate messages are suppressed.
            config.SnackbarConfiguration.VisibleStateDuration = 3000;
            config.SnackbarConfiguration.HideTransitionDuration = 100;
            config.SnackbarConfiguration.ShowTransitionDuration = 100;
            config.SnackbarConfiguration.SnackbarVariant = MudBlazor.Variant.Outlined;
            config.SnackbarConfiguration.ClearAfterNavigation = true;
            config.SnackbarConfiguration.MaxDisplayedSnackbars = 2;
            config.SnackbarConfiguration.PreventDuplicates = true;
        });

        services.AddScoped<ThemeProvider>();
        services.AddScoped<AtlasSnackbar>();
        services.AddScoped<AtlasDialogService>();

        // TryAdd adds the open generic only if no IDbRepository<> registration exists yet, so an
        // earlier one wins. Each IDbRepository<T> request gets a new DbRepository<T>.
        services.TryAdd(ServiceDescriptor.Transient(typeof(IDbRepository<>), typeof(DbRepository<>)));
        services.AddTransient<PVSMapManager>();
        services.AddTransient<ICSVReportCreator, DesktopCSVReportCreator>();
        services.AddTransient<IDbAtlasMapService, DbAtlasMapService>();
        services.AddTransient<IDbAtlasMapAsyncService, DesktopDbAtlasAsyncService>();
        services.AddTransient<IFileDownloadPathProvider, DesktopFileDownloadPathProvider>();
        services.AddTransient<IFileDownloadProvider, DesktopFileDownloadProvider>();
        services.AddScoped<MarkupReportCreator>();
        services.AddScoped<SarifReportCreator>();
        services.AddScoped<MisraComplianceReportCreator>();
        services.AddScoped<HttpRequestService>();
        services.AddScoped<PVSMapMigrator>();

        services.AddScoped<AppBaseLocalizer<AtlasLocalization>>();
        services.AddScoped<AtlasLocalizationProvider>();
        // Any injected IStringLocalizer<T> resolves to CustomStringLocalizer<T>, one instance per
        // scope.
        services.AddScoped(typeof(Microsoft.Extensions.Localization.IStringLocalizer<>), typeof(CustomStringLocalizer<>));

        services.AddScoped<JsAnchorClickProvider>();
        services.AddScoped<JsUtilitiesProvider>();
        services.AddScoped<JsBeforeUnloadProvider>();
        services.AddScoped<JsPVSComponentProvider>();
        services.AddScoped<JsWorkspacePanelProvider>();
        services.AddScoped<JsMarkupPanelProvider>();
        services.AddScoped<JsKeydownListeningProvider>();
        services.AddScoped<DesktopUserSettingsManager>();
        services.AddSingleton<DocumentationStorage>();

        services.AddScoped<DesktopUserContainer>();
        // Both interfaces resolve through the concrete DesktopUserContainer, so within one scope
        // they share the same instance instead of creating separate ones.
        services.AddScoped<IUserContainer>(sp => sp.GetRequiredService<DesktopUserContainer>());
        services.AddScoped<IViewerUserContainer>(sp => sp.GetRequiredService<DesktopUserContainer>());
        services.AddScoped<IScopeAppService, DesktopScopeAppService>();
        // These singletons are shared by every circuit in the process.
        services.AddSingleton<LocalOSProvider>();
        services.AddSingleton<IWindowsManager, DesktopWindowsManager>();
        services.AddSingleton<IOSInteractiveProvider, DesktopOSInteractiveProvider>();
    }
}
