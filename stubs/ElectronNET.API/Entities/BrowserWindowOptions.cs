// Stand-in for ElectronNET (the Electron host program can't run here).
// Plain option holders for a window; the stand-in uses only the size.

namespace ElectronNET.API.Entities;

public class BrowserWindowOptions
{
    public int Width { get; set; } = 800;

    public int Height { get; set; } = 600;

    public bool Show { get; set; } = true;

    public WebPreferences? WebPreferences { get; set; }
}

public class WebPreferences
{
    public bool NodeIntegration { get; set; }

    public bool ContextIsolation { get; set; }

    public bool DevTools { get; set; }
}
