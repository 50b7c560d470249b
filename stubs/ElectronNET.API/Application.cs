// Stand-in for ElectronNET (the Electron host program can't run here).
// Quitting raises BeforeQuit once and then stops the web host instead of ending the Electron program.

using ElectronNET.API.Entities;
using Microsoft.Extensions.Hosting;

namespace ElectronNET.API;

public sealed class Application
{
    private int quitting;

    internal IHostApplicationLifetime? Lifetime { get; set; }

    public event Func<QuitEventArgs, Task>? BeforeQuit;

    public void Quit()
    {
        // A BeforeQuit handler may call Quit() again: only the first call does the work.
        if (Interlocked.Exchange(ref quitting, 1) == 1) return;

        _ = QuitAsync();
    }

    private async Task QuitAsync()
    {
        try
        {
            if (BeforeQuit is { } handlers)
                foreach (var handler in handlers.GetInvocationList().Cast<Func<QuitEventArgs, Task>>())
                    await handler(new QuitEventArgs());
        }
        finally
        {
            Lifetime?.StopApplication();
        }
    }
}
