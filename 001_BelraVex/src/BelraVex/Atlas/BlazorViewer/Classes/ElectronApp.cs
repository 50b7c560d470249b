/*
 * Creates and shows the desktop app's single Electron main window. ConfigureElectron builds the
 * window hidden, at the default size from ViewerConsts, with Node integration and dev tools off
 * and context isolation on. It then attaches the window and app events, hides the menu bar on
 * Windows and Linux, and loads the locally served app.
 */
using System;
using System.Threading.Tasks;
using ElectronNET.API;
using ElectronNET.API.Entities;

namespace BelraVex.Atlas.BlazorViewer.Classes;

public static class ElectronApp
{
  public static BrowserWindow MainWindow { get; private set; }
  
  public static async Task ConfigureElectron()
  {
    // The window starts hidden and is shown only when the ReadyToShow event fires.
    MainWindow = await Electron.WindowManager.CreateWindowAsync(
      new BrowserWindowOptions()
      {
        Width = ViewerConsts.AppDefaultWidth,
        Height = ViewerConsts.AppDefaultHeight,
        Show = false,
        
        WebPreferences = new WebPreferences()
        {
          NodeIntegration = false,
          ContextIsolation = true,
          DevTools = false,
        },
      }, 
      "http://localhost");

    // This must run after MainWindow is assigned, since it dereferences it. It must also run
    // before the page load, so the ReadyToShow event is not missed.
    ConfigureWindowEvents();
    
    if (OperatingSystem.IsWindows() || OperatingSystem.IsLinux())
      MainWindow.SetMenuBarVisibility(false);

    await MainWindow.WebContents.LoadURLAsync("http://localhost:8001");
  }

  private static void ConfigureWindowEvents()
  {
    MainWindow.OnReadyToShow += OnReadyToShow;
    Electron.App.BeforeQuit += OnBeforeQuit;
  }

  private static void OnReadyToShow() => MainWindow.Show();

  /// <summary>
  /// BeforeQuit expects a Task-returning handler, so this handler returns a completed task after
  /// asking the app to quit.
  /// </summary>
  private static Task OnBeforeQuit(QuitEventArgs _)
  {
    Electron.App.Quit();
    return Task.CompletedTask;
  }
}
