using System.Reflection;
using AngleSharp.Dom;
using BelraVex.Atlas.AtlasUILibrary.Components.Report;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.BlazorViewer;
using BelraVex.Atlas.BlazorViewer.Classes;
using BelraVex.Atlas.BlazorViewer.Layout.General;
using Bunit;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using TextModel = BlazorMonaco.Editor.TextModel;

namespace Atlas.Tests.App;

/// <summary>
/// The app's main window rendered by bunit with the services its Startup registers; the user's settings live in a
/// scratch folder (XDG_CONFIG_HOME), and the Electron stand-in's console dialogs read the answers given to <see cref="Answer"/>.
/// </summary>
public sealed class AppHost : IAsyncDisposable
{
	public BunitContext Context { get; } = new();

	public IRenderedComponent<Routes> Window { get; private set; } = null!;

	public string ConfigHome { get; }

	public AppHost(string? configHome = null)
	{
		ConfigHome = configHome ?? TestData.NewFolder();
		Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigHome);
		BelraVex.Atlas.AtlasUILibrary.UIMeta.IsDesktop = true;
		BunitContext.DefaultWaitTimeout = TimeSpan.FromSeconds(10);
		Context.JSInterop.Mode = JSRuntimeMode.Loose;
		typeof(Startup).GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Static)!
			.Invoke(null, [Context.Services]);
		Context.Services.AddSingleton<IWebHostEnvironment>(new TestWebHostEnvironment());
		// In the browser BlazorMonaco's scripts make the code editor's models
		Context.JSInterop.Setup<TextModel>("blazorMonaco.editor.createModel", _ => true).SetResult(new TextModel { Uri = "model" });
	}

	/// <summary>Starts the Electron stand-in's main window (dialogs need it) and renders the app.</summary>
	public async Task<AppHost> Start()
	{
		if (ElectronApp.MainWindow is null)
			await ElectronApp.ConfigureElectron();
		Window = Context.Render<Routes>();
		return this;
	}

	/// <summary>Lines the stand-in's console dialogs will read, in order.</summary>
	public static void Answer(params string[] lines) => Console.SetIn(new StringReader(string.Join(Environment.NewLine, lines) + Environment.NewLine));

	/// <summary>Opens a workspace folder from the workspace panel (the folder dialog answered on the console).</summary>
	public AppHost OpenWorkspace(string folder)
	{
		Answer(folder);
		Window.WaitForElement(".workspace-container button").Click();
		Window.WaitForAssertion(() => Assert.NotEmpty(Window.FindAll(".workspace-panel-treeitem")));
		return this;
	}

	/// <summary>Double-clicks a file of the workspace tree.</summary>
	public void DoubleClickFile(string file) =>
		Window.FindAll(".workspace-panel-treeitem .mud-treeview-item-content").First(e => e.TextContent.Trim() == file).DoubleClick();

	/// <summary>Opens a report of the workspace and waits for its name in the report's header.</summary>
	public AppHost OpenReport(string file)
	{
		DoubleClickFile(file);
		Window.WaitForAssertion(() => Assert.Equal(file, Window.Find("#report-tab-header").TextContent.Trim()));
		return this;
	}

	/// <summary>Clicks the first element that matches once it is rendered (a click can miss an element being re-rendered).</summary>
	public void Click(string selector, Func<IElement, bool> match) =>
		Window.WaitForAssertion(() => Window.FindAll(selector).First(match).Click());

	public void ClickButton(string text) => Click("button", e => e.TextContent.Trim() == text);

	public void ClickMenuItem(string text) => Click(".mud-popover-open .mud-menu-item", e => e.TextContent.Trim().StartsWith(text));

	public WarningsManager Warnings => Window.FindComponent<MarkupPanel>().Instance.WarningsManager;

	public IReportStateContainer State => Window.FindComponent<MarkupPanel>().Instance.ReportStateContainer;

	public string SettingsFile => Path.Combine(ConfigHome, "EVBENOR-Studio LLC", "Atlas", "pvsviewer.json");

	public ValueTask DisposeAsync() => Context.DisposeAsync();

	private class TestWebHostEnvironment : IWebHostEnvironment
	{
		public string WebRootPath { get; set; } = string.Empty;
		public IFileProvider WebRootFileProvider { get; set; } = new NullFileProvider();
		public string ApplicationName { get; set; } = "BlazorViewer";
		public IFileProvider ContentRootFileProvider { get; set; } = new NullFileProvider();
		public string ContentRootPath { get; set; } = string.Empty;
		public string EnvironmentName { get; set; } = "Development";
	}
}

/// <summary>App tests share the process-wide settings folder and console, so they run one at a time.</summary>
[CollectionDefinition("App", DisableParallelization = true)]
public class AppCollection;
