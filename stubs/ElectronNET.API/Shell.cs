// Stand-in for ElectronNET (the Electron host program can't run here).
// Nothing is opened: the path the app asked to open is printed on the console.

namespace ElectronNET.API;

public sealed class Shell
{
    public Task<string> OpenPathAsync(string path)
    {
        Console.WriteLine($"Open the file: {path}");
        return Task.FromResult(string.Empty);
    }

    public Task ShowItemInFolderAsync(string fullPath)
    {
        Console.WriteLine($"Show in its folder: {fullPath}");
        return Task.CompletedTask;
    }
}
