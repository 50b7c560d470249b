/*
 * Provides the OS dialogs, shell actions and clipboard for the desktop app through Electron.NET.
 * Each dialog is attached to the first open browser window, and file writes are passed on to the
 * injected LocalOSProvider.
 */
using ElectronNET.API;
using ElectronNET.API.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using System.Linq;

namespace BelraVex.Atlas.BlazorViewer.Services;

/// <summary>
/// Класс, описывающий провайдер динамического взаимодействия с ОС для приложения на ПК.
/// </summary>
public class DesktopOSInteractiveProvider(LocalOSProvider osProvider)
    : IOSInteractiveProvider
{
    /// <inheritdoc />
    public async Task<string> SelectSaveFile(List<(string[], string)> filters, string defaultPath)
    {
        // Each filter tuple becomes an Electron FileFilter: the string array gives the extensions,
        // and the string gives the label shown in the dialog.
        var fileFilters = filters.ConvertAll(filter => new FileFilter
            { Extensions = filter.Item1, Name = filter.Item2 }).ToArray();

        var window = Electron.WindowManager.BrowserWindows.First();

        return await Electron.Dialog.ShowSaveDialogAsync(window, new()
        {
            Filters = fileFilters,
            DefaultPath = defaultPath
        });
    }

    /// <inheritdoc />
    public async Task<string> SelectFolder()
    {
        var window = Electron.WindowManager.BrowserWindows.First();

        var folderPath = await Electron.Dialog.ShowOpenDialogAsync(window, new()
        {
            Properties = new[]
            {
                OpenDialogProperty.openDirectory
            }
        });
        // A cancelled dialog returns no paths, which maps to an empty string. When several paths
        // come back, only the first one is used.
        return folderPath.Length > 0 ? folderPath[0] : string.Empty;
    }

    /// <inheritdoc />
    public void OpenFile(string filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath)) return;

        // The open request is not awaited, so the method returns before the OS has opened the
        // file.
        _ = Electron.Shell.OpenPathAsync(filePath);
    }

    /// <inheritdoc />
    public void OpenFolder(string filePath)
    {
        _ = Electron.Shell.ShowItemInFolderAsync(filePath);
    }

    /// <inheritdoc />
    public async Task<bool> CopyToClipboard(string text)
    {
        // Task.Yield makes the method return to its caller before the synchronous clipboard write.
        // The result is true in every case.
        await Task.Yield();
        var data = new Data(){ Text = text };

        Electron.Clipboard.Write(data);
        return true;
    }

    /// <inheritdoc />
    public async Task<bool> Download(string filePath, byte[] bytes)
    {
        return await osProvider.WriteFile(filePath, bytes);
    }
}
