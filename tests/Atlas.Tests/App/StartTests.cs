/*
 * Starts the app host and checks the main window: its tabs and workspace panel, and opening a
 * workspace through the folder dialog. It also checks filtering the tree by search text, reopening
 * the last workspace on a later start with the same config folder, and the error shown for a
 * folder that does not exist.
 */
using BelraVex.Atlas.AtlasUILibrary.Types;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using Bunit;
using Microsoft.Extensions.DependencyInjection;

namespace Atlas.Tests.App;

[Collection("App")]
public class StartTests
{
	/// <summary>
	/// Builds a folder holding src/main.cpp next to an empty a.plog and b.cpp, which gives the tree
	/// three top-level items.
	/// </summary>
	private static string NewWorkspace()
	{
		var root = TestData.NewFolder();
		Directory.CreateDirectory(Path.Combine(root, "src"));
		File.WriteAllText(Path.Combine(root, "src", "main.cpp"), "int main() {}\n");
		File.WriteAllText(Path.Combine(root, "a.plog"), "");
		File.WriteAllText(Path.Combine(root, "b.cpp"), "");
		return root;
	}

	private static string[] TreeItems(AppHost app) =>
		app.Window.FindAll(".workspace-panel-treeitem .mud-typography").Select(t => t.TextContent.Trim()).ToArray();

	[Fact]
	public async Task MainWindowShowsTabsAndWorkspacePanelAndSwitchesTabs()
	{
		await using var app = await new AppHost().Start();

		app.Window.WaitForAssertion(() => Assert.Equal(["Report", "Statistics", "Markup history", "Settings"],
			app.Window.FindAll(".appbar-main-tabs .mud-tab").Select(t => t.TextContent.Trim())));
		Assert.Contains("Open Workspace", app.Window.Find(".workspace-container").TextContent);

		// Index 1 is the second tab, which is Statistics in the English order asserted above.
		app.Window.FindAll(".appbar-main-tabs .mud-tab")[1].Click();
		Assert.Equal(AppTabType.Statistics, app.Context.Services.GetRequiredService<IViewerUserContainer>().MainTabType);
	}

	[Fact]
	public async Task OpenedWorkspaceIsShownSearchedAndReopenedAtNextStart()
	{
		var workspace = NewWorkspace();
		var configHome = TestData.NewFolder();
		await using (var app = await new AppHost(configHome).Start())
		{
			// The workspace folder is the answer to the folder dialog that the button opens.
			AppHost.Answer(workspace);
			app.Window.WaitForElement(".workspace-container button").Click();
			app.Window.WaitForAssertion(() => Assert.Equal(["src", "a.plog", "b.cpp"], TreeItems(app)));
			// The second paragraph, the a.plog item, is expected to carry a warning style.
			Assert.Contains("warning", app.Window.FindAll(".workspace-panel-treeitem p")[1].GetAttribute("style"));

			app.Window.Find(".workspace-container input").Input("main");
			// Searching for main keeps main.cpp and its parent src and drops the rest.
			app.Window.WaitForAssertion(() => Assert.Equal(["src", "main.cpp"], TreeItems(app)), TimeSpan.FromSeconds(10));

			// The second start can only reopen the workspace once the settings file records its
			// path, so the first host must stay alive until then.
			app.Window.WaitForAssertion(() => Assert.Contains(workspace, File.ReadAllText(app.SettingsFile)), TimeSpan.FromSeconds(10));
		}

		await using (var app = await new AppHost(configHome).Start())
			app.Window.WaitForAssertion(() => Assert.Equal(["src", "a.plog", "b.cpp"], TreeItems(app)), TimeSpan.FromSeconds(10));
	}

	[Fact]
	public async Task MissingWorkspaceFolderShowsError()
	{
		await using var app = await new AppHost().Start();
		AppHost.Answer("/no/such/folder");
		app.Window.WaitForElement(".workspace-container button").Click();
		app.Window.WaitForAssertion(() => Assert.Contains("/no/such/folder", app.Window.Find(".mud-dialog").TextContent));
		// After the error the tree stays empty.
		Assert.Empty(TreeItems(app));
	}
}
