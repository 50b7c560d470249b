/*
 * Drives the app's main window through AppHost to check how warnings are marked up and how that
 * markup reaches .pvsmap files. Each test builds a fresh workspace with NewWorkspace and opens it
 * and a report through Start. It then acts through the grid rows, the markup panel's chips and the
 * report header's save menu. Save dialogs read their path from console lines queued by
 * AppHost.Answer, so Answer must run before the click that opens the dialog. Saved maps are read
 * back with LoadMap, mostly after the app is disposed, to check what reached the file.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Components;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;
using Bunit;
using ElectronNET.API;
using LinqToDB.Data;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Atlas.Tests.App;

/// <summary>Markup of warnings in the markup panel and the grid, and its saving into .pvsmap maps.</summary>
[Collection("App")]
public class MarkupAndMapTests
{
	/// <summary>A workspace with src/main.cpp and src/util.h and review.plog with three warnings on them.</summary>
	private static string NewWorkspace(string missingFile = null)
	{
		var root = TestData.NewFolder();
		Directory.CreateDirectory(Path.Combine(root, "src"));
		// The third line of main.cpp holds `if (a == a)`. A later test searches the editor model
		// for this text after main.cpp is deleted.
		File.WriteAllText(Path.Combine(root, "src", "main.cpp"), "int main() {\n  int a = 1;\n  if (a == a) return 1;\n}\n");
		File.WriteAllText(Path.Combine(root, "src", "util.h"), "#pragma once\nint f();\n");
		// Builds one plog Warning element. Its Message is "m" plus the order, so the three
		// warnings are found as m1, m2 and m3 throughout these tests. FileName is an absolute path
		// under the workspace root.
		string Warning(int order, string code, string file, int line) =>
			$"<Warning><DefaultOrder>{order}</DefaultOrder><ErrorCode>{code}</ErrorCode><Message>m{order}</Message><Level>1</Level>" +
			$"<AnalyzerType>General</AnalyzerType><FileName>{root}/src/{file}</FileName><LineNumber>{line}</LineNumber></Warning>";
		// m1 is V501 and m2 is V547, both in main.cpp. m3 is V547 in util.h, or in missingFile
		// when one is given; this method never creates that file, so saving with sources has a
		// file to report as missing.
		File.WriteAllText(Path.Combine(root, "review.plog"), "<AnalyzerReport>" + Warning(1, "V501", "main.cpp", 3) +
			Warning(2, "V547", "main.cpp", 2) + Warning(3, "V547", missingFile ?? "util.h", 2) + "</AnalyzerReport>");
		return root;
	}

	/// <summary>
	/// Renders the app, opens the workspace folder through the console-answered dialog, then
	/// double-clicks the report and waits for its name in the header. Passing configHome lets a
	/// test reuse settings across starts.
	/// </summary>
	private static async Task<AppHost> Start(string workspace, string report = "review.plog", string configHome = null) =>
		(await new AppHost(configHome).Start()).OpenWorkspace(workspace).OpenReport(report);

	/// <summary>
	/// Single throws when no warning or more than one has the message, so the messages from
	/// NewWorkspace must stay unique.
	/// </summary>
	private static AtlasWarning Warning(AppHost app, string message) => app.Warnings.Warnings.Single(w => w.Message == message);

	/// <summary>
	/// Clicks the grid cell whose text equals the message. Click retries until that cell is
	/// rendered.
	/// </summary>
	private static void SelectRow(AppHost app, string message) => app.Click(".pvsgrid tbody td", e => e.TextContent.Trim() == message);

	/// <summary>
	/// A chip shows the current value, such as New for status or Critical for severity, and opens a
	/// menu of choices. The item is matched by prefix.
	/// </summary>
	private static void ChooseInChip(AppHost app, string chip, string item)
	{
		app.Click(".markup-panel .mud-chip", e => e.TextContent.Trim() == chip);
		app.ClickMenuItem(item);
	}

	/// <summary>
	/// The answers are queued before the header button is clicked, so the save dialog opened by the
	/// chosen option reads them in order.
	/// </summary>
	private static void Save(AppHost app, string option, params string[] answers)
	{
		AppHost.Answer(answers);
		app.Window.Find("#report-tab-header button").Click();
		app.ClickMenuItem(option);
	}

	/// <summary>
	/// Reads a saved map back without the UI. Warnings are loaded with their actions by blocking on
	/// Result, and Item1 of the returned tuple is the list the tests check.
	/// </summary>
	private static List<AtlasWarning> LoadMap(string map)
	{
		using var context = DbContext.Create(map, writeMode: true);
		return new BelraVex.Atlas.AtlasCoreLibrary.Services.DesktopDbAtlasAsyncService(new DbRepository<BelraVex.Atlas.AtlasCoreLibrary.Database.Entities.AtlasDbWarning>(),
			new DbRepository<WarningAction>()).LoadWarningsAsync(context, loadActions: true).Result.Item1;
	}

	[Fact]
	public async Task MarkupPanelMarksOneWarningAndOnlyTheAuthorEditsOrDeletesComments()
	{
		await using var app = await Start(NewWorkspace());
		// Another author's comment is added on the renderer's thread, so the panel later shows
		// comments from two users.
		await app.Window.InvokeAsync(() => Warning(app, "m1").AddComment("from bob", "bob"));
		SelectRow(app, "m1");
		ChooseInChip(app, "New", "Confirmed");
		ChooseInChip(app, "Critical", "Minor");
		app.Window.Find(".markup-panel textarea").Input("first");
		app.Click(".markup-panel button", e => e.TextContent.Trim() == "Save");

		// The comment typed in the panel is listed before the one added through the model.
		app.Window.WaitForAssertion(() => Assert.Equal(["first", "from bob"], app.Window.FindComponents<WarningCommentView>().Select(c => c.Instance.CommentAction.Comment)));
		var (mine, bobs) = (app.Window.FindComponents<WarningCommentView>()[0], app.Window.FindComponents<WarningCommentView>()[1]);
		// The current user's comment has three enabled buttons and the other author's only one. As
		// used below, button 1 edits a comment and button 2 deletes it.
		Assert.Equal(3, mine.FindAll("button:not([disabled])").Count);
		Assert.Single(bobs.FindAll("button:not([disabled])"));

		mine.FindAll("button")[1].Click();
		mine.Find("textarea").Input("first, edited");
		mine.FindAll("button").First(e => e.TextContent.Trim() == "Save").Click();
		app.Window.WaitForAssertion(() => Assert.Equal("first, edited", mine.Instance.CommentAction.Comment));
		// The components are looked up again after the edit re-rendered them. Deleting the edited
		// comment leaves only the other author's comment.
		app.Window.FindComponents<WarningCommentView>()[0].FindAll("button")[2].Click();
		app.Window.WaitForAssertion(() => Assert.Single(app.Window.FindComponents<WarningCommentView>()));

		var warning = Warning(app, "m1");
		Assert.Equal((WarningStatusType.Confirmed, BelraVex.Atlas.AtlasCommonLibrary.WarningSeverityType.Minor), (warning.Status, warning.Severity));
		Assert.DoesNotContain("m1", app.Window.Find(".pvsgrid").TextContent);
		// The history tab keeps the other author's comment but no longer shows the deleted edited
		// text.
		var history = app.Window.FindComponent<BelraVex.Atlas.AtlasUILibrary.Components.History.MarkupHistoryTab>().Markup;
		Assert.Contains("from bob", history);
		Assert.DoesNotContain("first, edited", history);
	}

	[Fact]
	public async Task WarningsOfACodeOrFolderAreMarkedAtOnce()
	{
		await using var app = await Start(NewWorkspace());
		// The last button in m2's row opens its row menu. The bulk option marks every warning that
		// shares m2's code V547, which here means m2 and m3.
		app.Window.FindAll(".pvsgrid tbody tr").First(e => e.TextContent.Contains("m2")).QuerySelectorAll("button").Last().Click();
		app.ClickMenuItem("Mark all warnings with this code");
		app.Window.WaitForElement(".mud-dialog textarea").Input("not a bug");
		// The select's ValueChanged is invoked directly on the renderer's thread instead of
		// picking a value from its popover.
		await app.Window.InvokeAsync(() => app.Window.FindComponent<MudSelect<WarningStatusType>>().Instance.ValueChanged.InvokeAsync(WarningStatusType.FalsePositive));
		app.Click(".mud-dialog button", e => e.TextContent.Trim() == "OK");

		// The count is 2 because NewWorkspace gives V547 to both m2 and m3.
		app.Window.WaitForAssertion(() => Assert.Contains("The status of 2 warnings has been changed", app.Window.Markup));
		foreach (var warning in app.Warnings.Warnings.Where(w => w.Code == "V547"))
		{
			Assert.Equal(WarningStatusType.FalsePositive, warning.Status);
			Assert.Contains(warning.Actions, a => a is WarningCommentAction { Comment: "not a bug" });
		}
		// m1 has another code, so it keeps the Undefined status.
		Assert.Equal(WarningStatusType.Undefined, Warning(app, "m1").Status);
	}

	[Fact]
	public async Task LogMarkupIsSavedAsMapThatBecomesTheReportAndMapChangesAreWrittenIntoIt()
	{
		var workspace = NewWorkspace();
		var map = Path.Combine(workspace, "review.pvsmap");
		// The app is disposed at the end of this block, and only then is the map read from disk.
		await using (var app = await Start(workspace))
		{
			// Changing m1's status leaves unsaved markup on the log, so there is something to
			// save.
			await app.Window.InvokeAsync(() => Warning(app, "m1").ChangeStatus(WarningStatusType.Confirmed, "alice"));
			// After the save, the header names the map, showing that the map replaced the log as
			// the open report.
			Save(app, "Save warnings only", map);
			app.Window.WaitForAssertion(() => Assert.Equal("review.pvsmap", app.Window.Find("#report-tab-header").TextContent.Trim()), TimeSpan.FromSeconds(5));
			Assert.True(app.State.IsPVSMapLoaded);

			app.Window.FindAll(".pvsgrid tbody tr").First(e => e.TextContent.Contains("m3")).QuerySelectorAll("button").Last().Click();
			app.ClickMenuItem("Add to favorites");
			app.Window.WaitForAssertion(() => Assert.True(Warning(app, "m3").Favorite));
			SelectRow(app, "m2");
			ChooseInChip(app, "New", "Won't fix");
			// ActionsStateChanged turning false shows that the status change was written into the
			// open map without an explicit save.
			app.Window.WaitForAssertion(() => Assert.False(Warning(app, "m2").ActionsStateChanged));
		}

		// The messages are unique, so ToDictionary keys each saved warning as m1, m2 or m3.
		var saved = LoadMap(map).ToDictionary(w => w.Message);
		Assert.Equal(WarningStatusType.Confirmed, saved["m1"].Status);
		Assert.Equal(WarningStatusType.Wontfix, saved["m2"].Status);
		Assert.True(saved["m3"].Favorite);
		// The saved path is the absolute path from the log, built from the workspace root.
		Assert.Equal($"{workspace}/src/main.cpp", saved["m1"].FilePath);
	}

	[Fact]
	public async Task SavingWithSourcesListsMissingFilesAndKeepsTheSourcesInTheMap()
	{
		// m3 points at gone.h, which does not exist, so the save-with-sources dialog must list it.
		var workspace = NewWorkspace(missingFile: "gone.h");
		var map = Path.Combine(workspace, "sources.pvsmap");
		await using (var app = await Start(workspace))
		{
			await app.Window.InvokeAsync(() => Warning(app, "m1").ChangeStatus(WarningStatusType.Confirmed, "alice"));
			// The source tree root is set to the workspace so the sources under it can be located
			// when saving.
			await app.Window.InvokeAsync(() => app.State.ChangeSourceTreeRoot(workspace));
			Save(app, "Save with source files", map);
			app.Window.WaitForAssertion(() => Assert.Contains($"{workspace}/src/gone.h", app.Window.Find(".mud-dialog").TextContent));
			// Continue accepts the list of missing files and finishes the save.
			app.Click(".mud-dialog button", e => e.TextContent.Trim() == "Continue");
			app.Window.WaitForAssertion(() => Assert.Equal("sources.pvsmap", app.Window.Find("#report-tab-header").TextContent.Trim()), TimeSpan.FromSeconds(5));
		}

		// main.cpp is deleted before reopening. If its text still reaches the editor, it must have
		// come from the map.
		File.Delete(Path.Combine(workspace, "src", "main.cpp"));
		await using (var app = await Start(workspace, "sources.pvsmap"))
		{
			SelectRow(app, "m2");
			// m2 lies in main.cpp, so selecting it creates an editor model through the interop
			// call set up in AppHost. The model's arguments carry the file text, recognised here
			// by `if (a == a)`.
			app.Window.WaitForAssertion(() => Assert.Contains(app.Context.JSInterop.Invocations["blazorMonaco.editor.createModel"],
				i => i.Arguments.Any(a => a is string text && text.Contains("if (a == a)"))));
		}
	}

	[Fact]
	public async Task OldMapIsMigratedWhenTheUserContinues()
	{
		var workspace = NewWorkspace();
		var map = Path.Combine(workspace, "old.pvsmap");
		// Writes by hand a map in an older layout: an app_data_meta table and a reports table with
		// JSON columns, holding one warning with the message "old one".
		using (var connection = DbContext.CreateDataConnection(BelraVex.Atlas.AtlasCoreLibrary.AtlasUtils.GetDbConnectionString(map)))
			await connection.ExecuteAsync("""
				CREATE TABLE app_data_meta (id NVarChar, mode INTEGER NOT NULL); INSERT INTO app_data_meta VALUES ('m', 1);
				CREATE TABLE reports (id NVarChar, code NVarChar, favorite Bit NOT NULL, message NVarChar, file_path NVarChar, code_next BigInt NOT NULL,
					code_prev BigInt NOT NULL, code_current BigInt NOT NULL, status INTEGER NOT NULL, severity INTEGER NOT NULL, analyzer_types INTEGER NOT NULL,
					projects Json, positions Json, sast Json, actions Json);
				INSERT INTO reports VALUES ('w1', 'V501', 0, 'old one', 'a.cpp', 0, 0, 0, 0, 1, 4, '["app"]', '[]', '{}', '[]');
				""");

		await using var app = await new AppHost().Start();
		// Opening this map brings up a migration dialog. Choosing Back must leave the previous
		// report open.
		app.OpenWorkspace(workspace).DoubleClickFile("old.pvsmap");
		app.Click(".mud-dialog button", e => e.TextContent.Trim() == "Back");
		app.Window.WaitForAssertion(() => Assert.Empty(app.Window.FindAll(".mud-dialog")));
		Assert.NotEqual("old.pvsmap", app.Window.Find("#report-tab-header").TextContent.Trim());

		// The second attempt continues, so the map is migrated and its single warning is loaded.
		app.DoubleClickFile("old.pvsmap");
		app.Click(".mud-dialog button", e => e.TextContent.Trim() == "Continue");
		app.Window.WaitForAssertion(() => Assert.Equal("old.pvsmap", app.Window.Find("#report-tab-header").TextContent.Trim()), TimeSpan.FromSeconds(5));
		Assert.Equal("old one", app.Warnings.Warnings.Single().Message);
	}

	[Fact]
	public async Task ClosingWithUnsavedChangesOffersToSaveThenQuits()
	{
		var workspace = NewWorkspace();
		var map = Path.Combine(workspace, "closed.pvsmap");
		var quit = new TaskCompletionSource();
		// The handler completes this source so the test can await the quit started by the close
		// flow. The handler stays registered on the static Electron.App after the test ends.
		Electron.App.BeforeQuit += _ => { quit.TrySetResult(); return Task.CompletedTask; };
		await using var app = await Start(workspace);
		await app.Window.InvokeAsync(() => Warning(app, "m1").ChangeStatus(WarningStatusType.Confirmed, "alice"));

		// The save path is queued before the close flow asks where to save.
		AppHost.Answer(map);
		// ConfirmCloseAsync exists only on the desktop service, so the registered IScopeAppService
		// is cast to it. The cast throws if another implementation is registered.
		await app.Window.InvokeAsync(() => ((BelraVex.Atlas.BlazorViewer.Services.DesktopScopeAppService)app.Context.Services.GetRequiredService<IScopeAppService>()).ConfirmCloseAsync());
		// Yes saves the unsaved markup, and only then does the app quit.
		app.Click(".mud-dialog button", e => e.TextContent.Trim() == "Yes");

		await quit.Task.WaitAsync(TimeSpan.FromSeconds(10));
		Assert.Equal(WarningStatusType.Confirmed, LoadMap(map).Single(w => w.Message == "m1").Status);
		// Settings are also written on close. The settings file under the scratch config home must
		// contain an AppWidth of 1200.
		app.Window.WaitForAssertion(() => Assert.Contains("\"AppWidth\":1200", File.ReadAllText(app.SettingsFile)), TimeSpan.FromSeconds(10));
	}
}
