// Stand-in for ElectronNET (the Electron host program can't run here).
// Instead of starting Electron, UseElectron runs the app's ready callback once the web server has started
// and hands the host's lifetime to Electron.App, so that Quit() stops the web host.

using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace ElectronNET.API;

public static class ElectronHostExtensions
{
    public static IServiceCollection AddElectron(this IServiceCollection services) => services;

    public static IWebHostBuilder UseElectron(this IWebHostBuilder builder, string[] args, Func<Task> onReady) =>
        builder.ConfigureServices(services => services.AddHostedService(sp => new ElectronReadyService(
            onReady, sp.GetRequiredService<IHostApplicationLifetime>(), sp.GetRequiredService<IServer>())));

    private sealed class ElectronReadyService(Func<Task> onReady, IHostApplicationLifetime lifetime, IServer server)
        : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            Electron.App.Lifetime = lifetime;

            var started = new TaskCompletionSource();
            using (lifetime.ApplicationStarted.Register(() => started.TrySetResult()))
                await started.Task.WaitAsync(stoppingToken);

            // A window asked to load the bare "http://localhost" gets the port this server listens on.
            var address = server.Features.Get<IServerAddressesFeature>()?.Addresses.FirstOrDefault();
            if (address is not null)
                Electron.WindowManager.LocalAddress = "http://localhost:" + new Uri(address).Port;

            await onReady();
        }
    }
}
