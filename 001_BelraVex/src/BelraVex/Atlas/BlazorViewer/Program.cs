/*
 * Entry point for the desktop build. It marks the UI library as running on the desktop and creates
 * a web application builder from the command-line arguments. It then hands the builder and the
 * same arguments to the Startup extension, which configures services and runs the host until it
 * stops.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Services;
using BelraVex.Atlas.AtlasUILibrary;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.BlazorViewer.Classes;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using BelraVex.Atlas.BlazorViewer.Layout.General;
using BelraVex.Atlas.BlazorViewer.Services;
using BelraVex.Atlas.BlazorViewer.Services.JS;
using ElectronNET.API;
using BelraVex.Atlas.AtlasUILibrary.Resources;
using MudBlazor.Services;
using System.Collections.Concurrent;

namespace BelraVex.Atlas.BlazorViewer;

/// <summary>
/// Defines the <see cref="Program" />.
/// </summary>
public class Program
{
    /// <summary>
    /// Main.
    /// </summary>
    /// <param name="args">The args.</param>
    /// <returns>A Task.</returns>
    public static async Task Main(string[] args)
    {
        // The static flag is set before the builder exists, so code that reads UIMeta.IsDesktop
        // while services are configured already sees true.
        UIMeta.IsDesktop = true;

        var builder = WebApplication.CreateBuilder(args);
        // The args are passed again because the Electron setup in Startup needs them alongside the
        // builder.
        await builder.ConfigureBuilderAndRun(args);
    }
}
