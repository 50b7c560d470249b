// Stand-in for ElectronNET (the Electron host program can't run here).
// There is no menu bar to show: the application menu is only kept.

using ElectronNET.API.Entities;

namespace ElectronNET.API;

public sealed class Menu
{
    public MenuItem[] Items { get; private set; } = [];

    public void SetApplicationMenu(MenuItem[] menuItems) => Items = menuItems;
}
