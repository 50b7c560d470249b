/*
 * Drives the settings tab of a started app through its rendered MudBlazor controls and checks what
 * each setting changes. The user name becomes the author of markup actions, and theme and language
 * apply at once. Path settings feed path resolution and the settings dialogs, and every setting is
 * read back after a restart. The helpers find controls by their visible label text, so they depend
 * on the language currently shown. Each test starts its own AppHost and disposes it at the end.
 */
using AngleSharp.Dom;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Components.Report;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using BelraVex.Atlas.BlazorViewer.Shared;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Atlas.Tests.App;

[Collection("App")]
public class SettingsTabTests
{
	/// <summary>
	/// Single throws unless exactly one input control on the window has this trimmed label, so
	/// labels must be unique and given in the language currently shown.
	/// </summary>
	private static IElement Input(AppHost app, string label) =>
		app.Window.FindAll(".mud-input-control").Single(c => c.QuerySelector("label.mud-input-label")?.TextContent.Trim() == label).QuerySelector("input")!;

	/// <summary>
	/// The switch is matched by substring, so the text must pick out one switch. Change(true) sends
	/// an on value rather than a toggle.
	/// </summary>
	private static void Switch(AppHost app, string text) =>
		app.Window.FindAll("label.mud-switch").Single(s => s.TextContent.Contains(text)).QuerySelector("input")!.Change(true);

	/// <summary>
	/// Mouse-down on the input control opens the select's popover. The list items only exist once
	/// it is open, hence the wait before clicking the item whose text matches.
	/// </summary>
	private static void Select(AppHost app, string label, string item)
	{
		app.Window.FindAll(".mud-select").First(c => c.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector(".mud-input-control")!.MouseDown();
		app.Window.WaitForElements(".mud-popover-open .mud-list-item").Single(i => i.TextContent.Trim() == item).Click();
	}

	private static T Get<T>(AppHost app) where T : notnull => app.Context.Services.GetRequiredService<T>();

	/// <summary>
	/// The container comes from the rendered MainContainer instance, so reads see the values the
	/// settings tab has just changed.
	/// </summary>
	private static IReportStateContainer State(AppHost app) => app.Window.FindComponent<MainContainer>().Instance.ReportStateContainer;

	/// <summary>
	/// Returns the element id passed to the most recent utilities.setFocusById call. Last throws
	/// while no call is recorded, and WaitForAssertion retries on that.
	/// </summary>
	private static string Focused(AppHost app) => (string)app.Context.JSInterop.Invocations["utilities.setFocusById"].Last().Arguments[0]!;

	/// <summary>
	/// Surrounding spaces are trimmed and an empty name falls back to admin. A 36-letter name is
	/// cut to its first 30 letters.
	/// </summary>
	[Theory]
	[InlineData("  Reviewer  ", "Reviewer")]
	[InlineData("", "admin")]
	[InlineData("abcdefghijklmnopqrstuvwxyzabcdefghij", "abcdefghijklmnopqrstuvwxyzabcd")]
	public async Task TypedUserNameIsMendedAndBecomesTheAuthorOfNewActions(string typed, string kept)
	{
		await using var app = await new AppHost().Start();
		Input(app, "User name").Change(typed);
		app.Window.WaitForAssertion(() => Assert.Equal(kept, Input(app, "User name").GetAttribute("value")));

		var warning = new AtlasWarning { Code = "V501", Message = "m", FilePath = "/src/a.cpp" };
		var manager = app.Window.FindComponent<MainContainer>().Instance.WarningsManager;
		// A separate MarkupPanel gets the app's own state and warnings manager as cascading
		// values, and its SaveFunc just reports success. A comment saved through it is expected to
		// carry the name the settings tab kept.
		var panel = app.Context.Render<MarkupPanel>(p => p.AddCascadingValue(State(app)).AddCascadingValue(manager)
			.Add(x => x.ResizeAreaId, "area").Add(x => x.ResizerId, "resizer").Add(x => x.SaveFunc, (_, _) => Task.FromResult(true)));
		// The task is discarded. The textarea only renders once the active warning is set, and the
		// next wait covers that.
		_ = panel.InvokeAsync(() => manager.ReplaceActiveWarning(warning));
		panel.WaitForElement("textarea").Input("looks fine");
		panel.FindAll(".mud-chip").Single(c => c.TextContent.Trim() == "Save").Click();
		panel.WaitForAssertion(() => Assert.Equal(kept, Assert.Single(warning.Actions).Author));
		Assert.Equal(kept, Get<IUserContainer>(app).UserName);
	}

	[Fact]
	public async Task ThemeIsAppliedAtOnce()
	{
		await using var app = await new AppHost().Start();
		Select(app, "Theme", "Dark");
		app.Window.WaitForAssertion(() => Assert.True(app.Window.FindComponent<MudThemeProvider>().Instance.IsDarkMode));
		Select(app, "Theme", "Light");
		app.Window.WaitForAssertion(() => Assert.False(app.Window.FindComponent<MudThemeProvider>().Instance.IsDarkMode));
	}

	[Fact]
	public async Task LanguageSwitchesTheStringsAndTheAppMenu()
	{
		await using var app = await new AppHost().Start();
		// Choosing Russian must retranslate the main tabs, the field labels, and the first native
		// menu item with its first submenu entry.
		Select(app, "Language", "Русский");
		app.Window.WaitForAssertion(() => Assert.Equal(["Отчёт", "Статистика", "История разметки", "Настройки"],
			app.Window.FindAll(".appbar-main-tabs .mud-tab").Select(t => t.TextContent.Trim())));
		Assert.NotNull(Input(app, "Имя пользователя"));
		Assert.Equal(["Файл", "Выход"], [ElectronNET.API.Electron.Menu.Items[0].Label, ElectronNET.API.Electron.Menu.Items[0].Submenu[0].Label]);
	}

	[Fact]
	public async Task SavingResolvesPathsWithTheSettingsAndItsEditButtonsFocusTheField()
	{
		var root = TestData.NewFolder();
		Directory.CreateDirectory(Path.Combine(root, "src"));
		File.WriteAllText(Path.Combine(root, "src", "main.cpp"), "int main() {}\n");
		await using var app = await new AppHost().Start();
		Input(app, "Source tree root").Change(root);
		Switch(app, "Base path");
		Input(app, "Base path").Change("/build");
		// With base path /build and source tree root R, /build/src/main.cpp resolves to
		// R/src/main.cpp: the base path prefix is swapped for the root.
		Assert.Equal(Path.Combine(root, "src", "main.cpp"), new AtlasWarningPosition("/build/src/main.cpp", 1).GetNormalizedFilePath(State(app).GetCurrentSourceTreeRoot(), State(app).GetCurrentBasePath()));

		// This warning's path is not under /build. Saving with source files is expected to open a
		// dialog naming the current base path and source tree root.
		var warning = new AtlasWarning { Code = "V501", Message = "m", FilePath = "/other/x.cpp" };
		warning.Positions.Add(new AtlasWarningPosition("/other/x.cpp", 1));
		app.Window.FindComponent<MainContainer>().Instance.WarningsManager.Warnings = [warning];
		var helper = app.Window.FindComponent<DesktopWarningsHelper>().Instance;
		AppHost.Answer(Path.Combine(root, "a.pvsmap"));
		_ = app.Window.InvokeAsync(() => helper.SavePVSMap(GridSaveOption.WithSourceFiles, false));
		var dialog = app.Window.WaitForElement(".mud-dialog");
		Assert.Contains("Base path: /build", dialog.TextContent);
		Assert.Contains($"Source tree root: {root}", dialog.TextContent);
		dialog.QuerySelectorAll("button").Single(b => b.TextContent.Trim() == "Base path").Click();
		app.Window.WaitForAssertion(() => Assert.Equal("settings-base-path", Focused(app)));
		// The dialog button moves focus to the matching field and also switches the main tab to
		// Settings.
		Assert.Equal(AppTabType.Settings, Get<IViewerUserContainer>(app).MainTabType);

		// Turning on workspace-as-root makes the workspace path the current source tree root and
		// disables the manual field.
		Switch(app, "as the source tree root");
		Assert.Equal(app.Window.FindComponent<MainContainer>().Instance.WorkspaceContainer.WorkspacePath, State(app).GetCurrentSourceTreeRoot());
		Assert.True(Input(app, "Source tree root").HasAttribute("disabled"));
	}

	[Fact]
	public async Task AskOpenSettingsDialogFocusesTheSourceTreeRootOrItsSwitch()
	{
		await using var app = await new AppHost().Start();
		var helper = app.Window.FindComponent<DesktopWarningsHelper>().Instance;
		RenderFragment<string> message = _ => b => b.AddContent(0, "set the source tree root");
		// With workspace-as-root off, the dialog button focuses the root input. With it on, it
		// focuses the switch instead.
		foreach (var (workspaceAsRoot, id) in new[] { (false, "settings-source-tree-root"), (true, "settings-workspace-as-source-tree-root") })
		{
			_ = app.Window.InvokeAsync(() => Get<IViewerUserContainer>(app).ChangeWorkspaceAsSourceTreeRoot(workspaceAsRoot));
			_ = app.Window.InvokeAsync(() => helper.AskToOpenSettingsTab(message, ""));
			app.Window.WaitForElements(".mud-dialog button").Single(b => b.TextContent.Trim() == "Source tree root").Click();
			app.Window.WaitForAssertion(() => Assert.Equal(id, Focused(app)));
			Assert.Equal(AppTabType.Settings, Get<IViewerUserContainer>(app).MainTabType);
		}
	}

	[Fact]
	public async Task SettingsFileIsShownAndEverySettingIsReadBackAtNextStart()
	{
		var configHome = TestData.NewFolder();
		await using (var app = await new AppHost(configHome).Start())
		{
			// The Application data path field shows the settings file this host writes.
			Assert.Equal(app.SettingsFile, Input(app, "Application data path").GetAttribute("value"));
			Input(app, "User name").Change("Reviewer");
			Select(app, "Theme", "Dark");
			Input(app, "Source tree root").Change("/work/src");
			Switch(app, "Base path");
			Input(app, "Base path").Change("/build");
			Switch(app, "as the source tree root");
			Select(app, "Language", "Русский");
			// The settings are written 100 ms after the last change, with no render to wait for.
			for (var i = 0; i < 50 && !(File.Exists(app.SettingsFile) && File.ReadAllText(app.SettingsFile).Contains("\"Language\":1")); i++)
				await Task.Delay(100);
		}

		await using (var app = await new AppHost(configHome).Start())
		{
			// Labels are now Russian, so finding the fields by those labels already shows that the
			// language was restored.
			app.Window.WaitForAssertion(() => Assert.Equal("Reviewer", Input(app, "Имя пользователя").GetAttribute("value")));
			Assert.Equal(["Тёмная", "Русский", "/work/src", "/build"],
				new[] { "Тема", "Язык", "Корневая папка исходного кода", "Базовый путь" }.Select(l => Input(app, l).GetAttribute("value")));
			Assert.True(app.Window.FindComponent<MudThemeProvider>().Instance.IsDarkMode);
			Assert.True(Get<IViewerUserContainer>(app).WorkspaceAsSourceTreeRoot);
			Assert.True(State(app).BasePathEnabled);
		}
	}
}
