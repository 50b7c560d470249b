// Stand-in for ElectronNET (the Electron host program can't run here).
// There is no system clipboard to write to: the last written data is kept in memory.

using ElectronNET.API.Entities;

namespace ElectronNET.API;

public sealed class Clipboard
{
    public Data? Written { get; private set; }

    public void Write(Data data) => Written = data;
}
