// Stand-in for ElectronNET (the Electron host program can't run here).
// What the file dialogs are asked for; the console prompt prints these instead of showing a dialog.

namespace ElectronNET.API.Entities;

public class OpenDialogOptions
{
    public OpenDialogProperty[]? Properties { get; set; }
}

public enum OpenDialogProperty
{
    openDirectory,
}

public class SaveDialogOptions
{
    public FileFilter[]? Filters { get; set; }

    public string? DefaultPath { get; set; }
}

public class FileFilter
{
    /// <summary>Extensions without the dot.</summary>
    public string[] Extensions { get; set; } = [];

    public string Name { get; set; } = "";
}
