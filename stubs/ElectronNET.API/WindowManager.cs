// Stand-in for ElectronNET (the Electron host program can't run here).
// Keeps the windows the app creates as plain objects; "loading" a window prints its address for a browser.

using ElectronNET.API.Entities;

namespace ElectronNET.API;

public sealed class WindowManager
{
    private readonly List<BrowserWindow> windows = [];

    internal string LocalAddress { get; set; } = "http://localhost";

    public IReadOnlyCollection<BrowserWindow> BrowserWindows
    {
        get { lock (windows) return windows.ToArray(); }
    }

    public async Task<BrowserWindow> CreateWindowAsync(BrowserWindowOptions options, string loadUrl = "http://localhost")
    {
        var window = new BrowserWindow(this, options);
        lock (windows) windows.Add(window);

        await window.WebContents.LoadURLAsync(loadUrl == "http://localhost" ? LocalAddress : loadUrl);
        return window;
    }

    public Task<BrowserWindow> CreateWindowAsync(string loadUrl = "http://localhost") =>
        CreateWindowAsync(new BrowserWindowOptions(), loadUrl);

    internal void Remove(BrowserWindow window)
    {
        lock (windows) windows.Remove(window);
    }
}
