// Stand-in for ElectronNET (the Electron host program can't run here).
// Passed to BeforeQuit handlers; the stand-in carries no data in it.

namespace ElectronNET.API.Entities;

public class QuitEventArgs
{
}
