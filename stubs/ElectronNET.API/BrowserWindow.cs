// Stand-in for ElectronNET (the Electron host program can't run here).
// A window is only its state (size, maximized, title, menu); size/maximize changes raise the window events.

using ElectronNET.API.Entities;

namespace ElectronNET.API;

public sealed class BrowserWindow
{
    private readonly WindowManager manager;
    private int width, height;
    private bool maximized;

    internal BrowserWindow(WindowManager manager, BrowserWindowOptions options)
    {
        this.manager = manager;
        width = options.Width;
        height = options.Height;
        WebContents = new WebContents(this);
    }

    public WebContents WebContents { get; }

    public string Title { get; private set; } = "";

    public MenuItem[] Menu { get; private set; } = [];

    public bool IsMenuBarVisible { get; private set; } = true;

    public event Action? OnReadyToShow;

    public event Action? OnMaximize;

    public event Action? OnUnmaximize;

    public event Action? OnResize;

    public void SetSize(int width, int height)
    {
        if (maximized)
        {
            maximized = false;
            OnUnmaximize?.Invoke();
        }

        if (this.width == width && this.height == height) return;

        this.width = width;
        this.height = height;
        OnResize?.Invoke();
    }

    public Task<int[]> GetSizeAsync() => Task.FromResult(new[] { width, height });

    public void Maximize()
    {
        if (maximized) return;

        maximized = true;
        OnMaximize?.Invoke();
    }

    public Task<bool> IsMaximizedAsync() => Task.FromResult(maximized);

    public void SetTitle(string title) => Title = title;

    public void SetMenu(MenuItem[] menuItems) => Menu = menuItems;

    public void SetMenuBarVisibility(bool visible) => IsMenuBarVisible = visible;

    // There is no screen here: showing and centring change nothing.
    public void Show() { }

    public void Center() { }

    public void Close() => manager.Remove(this);

    internal void ReadyToShow() => OnReadyToShow?.Invoke();
}

public sealed class WebContents
{
    private readonly BrowserWindow window;

    internal WebContents(BrowserWindow window) => this.window = window;

    /// <summary>
    /// Electron loads the page into the window and signals ready-to-show after rendering; this stub
    /// only prints the URL and raises OnReadyToShow at once.
    /// </summary>
    public Task LoadURLAsync(string url)
    {
        Console.WriteLine($"Open in a browser: {url}");
        window.ReadyToShow();
        return Task.CompletedTask;
    }
}
