// Stand-in for ElectronNET (the Electron host program can't run here).
// The static entry point the app calls; every part answers in this process (console / memory) instead of Electron.

namespace ElectronNET.API;

public static class Electron
{
    public static WindowManager WindowManager { get; } = new();

    public static Dialog Dialog { get; } = new();

    public static Shell Shell { get; } = new();

    public static Clipboard Clipboard { get; } = new();

    public static Menu Menu { get; } = new();

    public static Application App { get; } = new();
}
