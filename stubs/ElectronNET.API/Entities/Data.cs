// Stand-in for ElectronNET (the Electron host program can't run here).
// What is written to the (in-memory) clipboard.

namespace ElectronNET.API.Entities;

public class Data
{
    public string? Text { get; set; }
}
