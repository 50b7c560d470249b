/*
 * Opens a URL in a new Electron window, sets its title, clears its menu on Windows and Linux, and
 * then shows it.
 */
using System;
using System.Threading.Tasks;
using ElectronNET.API;
using ElectronNET.API.Entities;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

namespace BelraVex.Atlas.BlazorViewer.Services;

public class DesktopWindowsManager : IWindowsManager
{
  public async Task OpenUrl(string url, string title)
  {
    BrowserWindow window = await Electron.WindowManager.CreateWindowAsync(url);
    window.SetTitle(title);

    if (OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
      window.SetMenu([]);
    
    window.Show();
  }
}
