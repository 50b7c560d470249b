/*
 * Connects the desktop window to the viewer. Init restores the saved window size or maximized
 * state, builds the localized File menu, and subscribes to window and language events.
 * AddListeners then registers JS callbacks for link clicks and page unload, using a
 * DotNetObjectReference created in Init, so Init must run first. On unload, the service checks for
 * unsaved map changes, stores the window size and user settings, and quits Electron. DisposeAsync
 * removes the same listeners and subscriptions.
 */
using ElectronNET.API;
using ElectronNET.API.Entities;
using Microsoft.JSInterop;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.BlazorViewer.Classes;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using BelraVex.Atlas.BlazorViewer.Services.JS;
using System.Linq;
using BelraVex.Atlas.BlazorViewer.Shared;

namespace BelraVex.Atlas.BlazorViewer.Services;

public partial class DesktopScopeAppService : IScopeAppService, IAsyncDisposable
{
    private readonly AtlasLocalizationProvider _localizer;
    private readonly IUserContainer _userContainer;
    private readonly IWindowsManager _windowsManager;
    private readonly JsAnchorClickProvider _jsAnchorClickProvider;
    private readonly JsBeforeUnloadProvider _jsBeforeUnloadProvider;
    private readonly IViewerUserContainer _viewerUserContainer;
    private readonly DesktopUserSettingsManager _userSettingsManager;

    /// <summary>
    /// Set in Init and read when closing, so it stays null until Init has run.
    /// </summary>
    private IReportStateContainer reportStateContainer = null!;
    /// <summary>
    /// Set by AddListeners, and used by the close handler to check for unsaved map changes.
    /// </summary>
    private DesktopWarningsHelper _warningsHelper = null!;

    /// <summary>
    /// Makes RemoveBeforeUnloadListener act only once, whether it is reached by closing or by
    /// disposal.
    /// </summary>
    private bool beforeUnloadListenerRemoved;

    private DotNetObjectReference<DesktopScopeAppService>? dotNetReference;

    public DesktopScopeAppService(
        JsAnchorClickProvider jsAnchorClickProvider,
        JsBeforeUnloadProvider jsBeforeUnloadProvider,
        IWindowsManager windowsManager,
        IUserContainer userContainer,
        IViewerUserContainer viewerUserContainer,
        DesktopUserSettingsManager userSettingsManager,
        AtlasLocalizationProvider localizer)
    {
        _localizer = localizer;
        _userContainer = userContainer;
        _windowsManager = windowsManager;
        _userSettingsManager = userSettingsManager;
        _jsAnchorClickProvider = jsAnchorClickProvider;
        _jsBeforeUnloadProvider = jsBeforeUnloadProvider;
        _viewerUserContainer = viewerUserContainer;
    }

    /// <inheritdoc />
    public void Init(IReportStateContainer reportStateContainer)
    {
        this.reportStateContainer = reportStateContainer;

        // Called with a null sender. LanguageChanged later invokes the same handler to rebuild the
        // menu in the new language.
        ConfigureMainMenu(this, null);

        var window = ElectronApp.MainWindow;

        if (window is not null)
        {
            if (OperatingSystem.IsWindows() || OperatingSystem.IsLinux()) window.SetMenuBarVisibility(true);

            // The saved size is applied only when the window was not maximized and both width and
            // height are known. Otherwise the window keeps its default size.
            if (!_viewerUserContainer.AppMaximize)
            {
                if (_viewerUserContainer.AppWidth.HasValue && _viewerUserContainer.AppHeight.HasValue)
                {
                    window.SetSize(_viewerUserContainer.AppWidth.Value, _viewerUserContainer.AppHeight.Value);
                    window.Center();
                }
            }
            else
            {
                window.Maximize();
            }

            window.OnMaximize += OnMaximizeChanged;
            window.OnUnmaximize += OnMaximizeChanged;
            window.OnResize += OnResized;
        }

        // The JS providers use this reference to call HandleAnchorClick and ConfirmCloseAsync.
        // AddListeners passes it on, so calling AddListeners before Init would pass null.
        dotNetReference = DotNetObjectReference.Create(this);
        _userContainer.LanguageChanged += ConfigureMainMenu;
    }

    /// <inheritdoc />
    public async Task AddListeners(DesktopWarningsHelper warningsHelper)
    {
        _warningsHelper = warningsHelper;

        await _jsAnchorClickProvider.AddListener<DesktopScopeAppService>(dotNetReference, nameof(HandleAnchorClick));
        await _jsBeforeUnloadProvider.AddListener<DesktopScopeAppService>(dotNetReference, nameof(ConfirmCloseAsync));
    }

    /// <summary>
    /// Метод, обрабатывающий закрытие/перезагрузку вкладки.
    /// </summary>
    [JSInvokable]
    public Task<bool> ConfirmCloseAsync()
    {
        // The real close work runs unawaited, so the JS caller gets true at once. Quitting happens
        // later in ConfirmCloseAsyncInternal, or not at all if the app is kept open.
        _ = ConfirmCloseAsyncInternal();
        return Task.FromResult(true);
    }

    private async Task ConfirmCloseAsyncInternal()
    {
        try
        {
            // Вызвать подтверждение сохранения карты перед закрытием
            if (reportStateContainer.IsPVSLogLoaded && await _warningsHelper.CheckChanges(setMetaData: true) is null)
            {
                // A null result from CheckChanges ends the close here and leaves the app running.
                // Any other result goes on to saving and quitting.
                return;
            }

            // Сохранить текущий размер окна пользователя
            var window = ElectronApp.MainWindow;
            var size = await window.GetSizeAsync();
            // GetSizeAsync gives width then height, so [1280, 800] becomes ChangeAppSize(1280,
            // 800). Any other length leaves the stored size unchanged.
            if (size.Length.Equals(2))
            {
                _viewerUserContainer.ChangeAppSize(size.First(), size.Last());
            }

            _viewerUserContainer.ChangeAppMaximize(await window.IsMaximizedAsync());

            // Сохранить настройки пользователя
            _userSettingsManager.SaveUserSettingsForce();

            // Закрыть приложение
            await CloseApplication();
        }
        catch
        {
            // В случае ошибки закрыть приложение без подтверждения сохранения карты
            await CloseApplication();
        }
    }

    [JSInvokable]
    public async Task HandleAnchorClick(string url)
    {
        await _windowsManager.OpenUrl(url, url);
    }

    private async Task CloseApplication()
    {
        // The unload listener is removed before Quit, which switches off the close confirmation
        // for the shutdown.
        await RemoveBeforeUnloadListener();
        Electron.App.Quit();
    }

    /// <summary>
    /// Метод, отключающий подтверждение закрытия приложения.
    /// </summary>
    private async Task RemoveBeforeUnloadListener()
    {
        if (beforeUnloadListenerRemoved) return;
        
        await _jsBeforeUnloadProvider.RemoveListener();
        beforeUnloadListenerRemoved = true;
    }

    /// <summary>
    /// Метод, обрабатывающий развёртывание окна приложения.
    /// </summary>
    private async void OnMaximizeChanged()
    {
        // Declared async void because it is an event handler. It asks the window for its current
        // state, so maximize and unmaximize can share this one handler.
        var window = ElectronApp.MainWindow;
        _viewerUserContainer.ChangeAppMaximize(await window.IsMaximizedAsync());
    }

    /// <summary>
    /// Метод, обрабатывающий изменения размера окна приложения.
    /// </summary>
    private async void OnResized()
    {
        var window = ElectronApp.MainWindow;
        var size = await window.GetSizeAsync();
        if (size.Length.Equals(2))
        {
            _viewerUserContainer.ChangeAppSize(size.First(), size.Last());
        }
    }

    /// <summary>
    /// Builds a single File menu with an Exit item that closes the main window on CmdOrCtrl+Q. When
    /// there is no main window, no menu is set.
    /// </summary>
    private void ConfigureMainMenu(object? sender, EventArgs _)
    {
        var window = ElectronApp.MainWindow;

        if (window is null) return;

        MenuItem[] menu =
        [
            new()
            {
                Label = _localizer.App_Menu_File,
                Submenu =
                [
                    new()
                    {
                        Label = _localizer.App_Menu_File_Exit,
                        Accelerator = "CmdOrCtrl+Q",
                        Click = window.Close
                    }
                ]
            }
        ];

        Electron.Menu.SetApplicationMenu(menu);
    }

    /// <summary>
    /// Undoes Init and AddListeners in turn: first the JS listeners, then the object reference,
    /// then the window and language subscriptions.
    /// </summary>
    async ValueTask IAsyncDisposable.DisposeAsync()
    {
        await RemoveBeforeUnloadListener();
        await _jsAnchorClickProvider.RemoveListener();

        dotNetReference?.Dispose();

        var window = ElectronApp.MainWindow;

        if (window is not null)
        {
            window.OnMaximize -= OnMaximizeChanged;
            window.OnUnmaximize -= OnMaximizeChanged;
            window.OnResize -= OnResized;
        }

        _userContainer.LanguageChanged -= ConfigureMainMenu;
    }
}
