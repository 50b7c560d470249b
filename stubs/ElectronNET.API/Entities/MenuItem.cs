// Stand-in for ElectronNET (the Electron host program can't run here).
// A menu entry as plain data; the stand-in menu is only kept, never shown.

namespace ElectronNET.API.Entities;

public class MenuItem
{
    public string? Label { get; set; }

    public MenuItem[]? Submenu { get; set; }

    public string? Accelerator { get; set; }

    public Action? Click { get; set; }
}
