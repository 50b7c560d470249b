/*
 * Exercises the report screen of the main window on sample reports copied into a fresh workspace.
 * NewWorkspace builds variants of report.plog: one with absolute paths, one with marked paths, and
 * paths pointing at a missing util.h. It also adds two files that cannot be parsed. Each test
 * starts the app, opens the workspace and a report, then checks the grid's rows, the editor's tabs
 * and text, and the settings file. Tests that pass one configHome to two starts check that
 * settings survive a restart.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Components.Report;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.BlazorViewer.Shared;
using BlazorMonaco.Editor;
using Bunit;
using ElectronNET.API;

namespace Atlas.Tests.App;

/// <summary>The report screen (ReportTab) in the app's main window, on the sample reports opened from a workspace.</summary>
[Collection("App")]
public class ReportTabTests
{
	/// <summary>A workspace with the sample reports; absolute.plog points into its src/app (util.h missing), marker.plog is relative to the source tree root.</summary>
	private static string NewWorkspace()
	{
		var root = TestData.NewFolder();
		// The samples are copied so each test works in its own folder and the workspace panel
		// lists them.
		foreach (var name in new[] { "report.plog", "report.json", "report.sarif", "restore.binlog" })
			File.Copy(TestData.Path(name), Path.Combine(root, name));
		Directory.CreateDirectory(Path.Combine(root, "src", "app"));
		File.WriteAllLines(Path.Combine(root, "src", "app", "main.cpp"), Enumerable.Range(1, 40).Select(i => $"// {i}"));
		// Every util.h path is moved to /no/util.h, which is never created, so that position opens
		// a not-found tab.
		var plog = File.ReadAllText(TestData.Path("report.plog")).Replace("/src/app/util.h", "/no/util.h");
		// absolute.plog prefixes the paths with the workspace root, so they point at the src/app
		// files created above.
		File.WriteAllText(Path.Combine(root, "absolute.plog"), plog.Replace("/src/app/", root + "/src/app/"));
		// marker.plog prefixes the paths with "|?|" instead, so opening its files depends on the
		// source tree root.
		File.WriteAllText(Path.Combine(root, "marker.plog"), plog.Replace("/src/app/", "|?|/src/app/"));
		// Two truncated files, one XML and one JSON, for the loading-error test.
		File.WriteAllText(Path.Combine(root, "broken.plog"), "<AnalyzerReport><Warning>");
		File.WriteAllText(Path.Combine(root, "broken.sarif"), "{ \"runs\": [ { oops");
		return root;
	}

	private static Task<AppHost> Start(string? configHome = null) => new AppHost(configHome).Start();

	/// <summary>
	/// Reads the second cell of each body row, which is the Code column.
	/// </summary>
	private static string[] Codes(AppHost app) => app.Window.FindAll(".pvsgrid tbody tr td:nth-child(2)").Select(t => t.TextContent.Trim()).ToArray();

	private static string[] EditorTabs(AppHost app) => app.Window.FindAll(".report-tab-editor-area .mud-tab").Select(t => t.TextContent.Trim()).ToArray();

	private static string EditorText(AppHost app) => app.Window.Find(".report-tab-editor-content").TextContent;

	/// <summary>
	/// select is the index of the report-tab-select: 0 is the category and 1 is the status.
	/// MouseDown opens the popover, and the item is matched by prefix.
	/// </summary>
	private static void Select(AppHost app, int select, string item)
	{
		app.Window.FindAll(".report-tab-select")[select].MouseDown();
		app.Click(".mud-popover-open .mud-list-item", e => e.TextContent.Trim().StartsWith(item));
	}

	/// <summary>
	/// Quick filters are told apart by their placeholder. Input fires on every call, so an empty
	/// value clears the filter.
	/// </summary>
	private static void Filter(AppHost app, string placeholder, string value) =>
		app.Window.FindAll(".report-tab-filter input").First(i => i.GetAttribute("placeholder") == placeholder).Input(value);

	[Fact]
	public async Task ReportsOpenFromWorkspaceAfterChangesCheckAndTheLastIsReopenedAtNextStart()
	{
		var workspace = NewWorkspace();
		var configHome = TestData.NewFolder();
		await using (var app = (await Start(configHome)).OpenWorkspace(workspace).OpenReport("report.plog"))
		{
			app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));
			// Changing a status leaves unsaved changes, so opening the next report asks first.
			await app.Window.InvokeAsync(() => app.Warnings.Warnings[0].ChangeStatus(WarningStatusType.Confirmed, "tester"));

			app.Window.FindAll(".workspace-panel-treeitem .mud-treeview-item-content").First(e => e.TextContent.Trim() == "report.sarif").DoubleClick();
			// Answering No still opens the SARIF report, whose warnings are L001 and L002.
			app.Window.WaitForElements(".mud-dialog button").First(b => b.TextContent.Trim() == "No").Click();
			app.Window.WaitForAssertion(() => Assert.Equal(["L001", "L002"], app.Warnings.Warnings.Select(w => w.Code)));

			// The build log yields a single warning whose code starts with NU.
			app.OpenReport("restore.binlog");
			Assert.StartsWith("NU", app.Warnings.Warnings.Single().Code);
			app.OpenReport("report.json");
			app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));
			// The path of the last report opened reaches the settings file, which the next start
			// reads.
			app.Window.WaitForAssertion(() => Assert.Contains("report.json", File.ReadAllText(app.SettingsFile)), TimeSpan.FromSeconds(5));
		}

		// A new app with the same configHome shows report.json again without any workspace being
		// opened.
		await using (var app = await Start(configHome))
			app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)), TimeSpan.FromSeconds(5));
	}

	[Fact]
	public async Task ColumnsMenuShowsAndHidesColumnsAndFullPathsKeptInSettings()
	{
		var workspace = NewWorkspace();
		await using var app = (await Start()).OpenWorkspace(workspace).OpenReport("absolute.plog");
		string[] Headers() => app.Window.FindAll(".pvsgrid thead th").Select(t => t.TextContent.Trim()).ToArray();
		// These are the default columns; the last header is empty.
		app.Window.WaitForAssertion(() => Assert.Equal(["ID", "Code", "Message", "Project", "File", "Line", "Status", "Severity", ""], Headers()));
		// Without full paths, the fifth cell (File) shows only the file name.
		Assert.Equal("main.cpp", app.Window.Find(".pvsgrid tbody td:nth-child(5)").TextContent.Trim());

		app.Window.Find(".report-tab-grid .mud-menu button").Click();
		// Each menu item toggles its column: here Project is hidden and Author is shown.
		app.ClickMenuItem("Project");
		app.ClickMenuItem("Author");
		app.ClickMenuItem("Show full paths");

		app.Window.WaitForAssertion(() => Assert.Equal(["ID", "Code", "Message", "File", "Line", "Author", "Status", "Severity", ""], Headers()));
		// With Project hidden, File moves to the fourth cell, and it now holds the absolute path.
		Assert.Equal(workspace + "/src/app/main.cpp", app.Window.Find(".pvsgrid tbody td:nth-child(4)").TextContent.Trim());
		// The regex requires GridShowFullPaths to appear before GridShowColumnProject in the saved
		// JSON.
		app.Window.WaitForAssertion(() => Assert.Matches("\"GridShowFullPaths\":true.*\"GridShowColumnProject\":false", File.ReadAllText(app.SettingsFile)), TimeSpan.FromSeconds(5));

		// The button is picked by its icon's path data. Clicking it selects the V501 row.
		app.Window.FindAll(".report-tab-grid button").First(b => b.InnerHtml.Contains("M7.41 8.59")).Click();
		app.Window.WaitForAssertion(() => Assert.Equal("V501", app.Window.Find(".pvsgrid-selected-row td:nth-child(2)").TextContent.Trim()));
	}

	[Fact]
	public async Task RowsFollowCategoryStatusSeverityAndQuickFiltersWithInvertMarker()
	{
		await using var app = (await Start()).OpenWorkspace(NewWorkspace()).OpenReport("report.plog");
		app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));

		// With the category MISRA C 2023, only V2575 remains, and its row shows the
		// MISRA-C-2023-17.7 identifier.
		Select(app, 0, "MISRA C 2023");
		app.Window.WaitForAssertion(() => Assert.Equal(["V2575"], Codes(app)));
		Assert.Contains("MISRA-C-2023-17.7", app.Window.Find(".pvsgrid tbody tr").TextContent);
		Select(app, 0, "Micro-optimizations");
		app.Window.WaitForAssertion(() => Assert.Contains("No warnings match the filters", app.Window.Find(".pvsgrid tbody").TextContent));
		// With the category still Micro-optimizations, the status False positive shows V814.
		Select(app, 1, "False positive");
		app.Window.WaitForAssertion(() => Assert.Equal(["V814"], Codes(app)));

		app.OpenReport("report.sarif");
		// SARIF warnings fall under External tools, and the status must be Any for both of them to
		// show.
		Select(app, 0, "External tools");
		Select(app, 1, "Any");
		app.Window.WaitForAssertion(() => Assert.Equal(["L001", "L002"], Codes(app)));
		// Unchecking the Blocker severity leaves only L001. The box is checked again before the
		// quick filters are tried.
		app.Window.FindAll(".mud-checkbox").First(c => c.TextContent.Trim() == "Blocker").QuerySelector("input")!.Change(false);
		app.Window.WaitForAssertion(() => Assert.Equal(["L001"], Codes(app)));
		app.Window.FindAll(".mud-checkbox").First(c => c.TextContent.Trim() == "Blocker").QuerySelector("input")!.Change(true);

		// A leading "!" inverts a quick filter, and matching ignores case: "!l001" keeps L002,
		// while "l00" below matches both rows.
		Filter(app, "Code", "!l001");
		app.Window.WaitForAssertion(() => Assert.Equal(["L002"], Codes(app)));
		Filter(app, "Code", "l00");
		app.Window.WaitForAssertion(() => Assert.Equal(["L001", "L002"], Codes(app)));
		// In the ID filter, "!1" drops the row with ID 1 and "2" keeps only ID 2. Both leave L002.
		Filter(app, "ID", "!1");
		app.Window.WaitForAssertion(() => Assert.Equal(["L002"], Codes(app)));
		Filter(app, "ID", "2");
		app.Window.WaitForAssertion(() => Assert.Equal(["L002"], Codes(app)));
		Filter(app, "ID", "");
		app.Window.WaitForAssertion(() => Assert.Equal(["L001", "L002"], Codes(app)));
		// "never" matches only L001's message.
		Filter(app, "Message", "never");
		app.Window.WaitForAssertion(() => Assert.Equal(["L001"], Codes(app)));
		// The button with this icon path brings both rows back, so it drops the Message filter
		// too.
		app.Window.FindAll(".report-tab-grid button").First(b => b.InnerHtml.Contains("M19.79,5.61")).Click();
		app.Window.WaitForAssertion(() => Assert.Equal(["L001", "L002"], Codes(app)));
	}

	[Fact]
	public async Task SelectedWarningOpensItsPositionsAsCodeOrNotFoundTabsAndItsCodeAsDocsTab()
	{
		var workspace = NewWorkspace();
		var configHome = TestData.NewFolder();
		await using (var app = (await Start(configHome)).OpenWorkspace(workspace).OpenReport("absolute.plog"))
		{
			app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));
			// Clicking the row makes V501 the active warning and opens its first position in a
			// main.cpp tab.
			app.Window.Find(".pvsgrid tbody tr").Click();
			app.Window.WaitForAssertion(() => Assert.Equal(["main.cpp"], EditorTabs(app)));
			Assert.Equal("V501", app.Warnings.ActiveWarning.Code);
			Assert.Contains("main.cpp 10", app.Window.Find(".markup-panel").TextContent);

			// The navigation widget renders its buttons later. Its third button opens the util.h
			// position.
			app.Window.WaitForAssertion(() => Assert.True(app.Window.FindAll(".editor-line-navigation-widget button").Count > 2));
			app.Window.FindAll(".editor-line-navigation-widget button")[2].Click();
			app.Window.WaitForAssertion(() => Assert.Equal(["main.cpp", "util.h [ID:1]"], EditorTabs(app)));
			// util.h resolves to /no/util.h, so its tab is a not-found tab tagged with the warning
			// ID.
			Assert.Contains("Could not find the file /no/util.h", EditorText(app));

			// The code link in the row opens a documentation tab named after the code.
			app.Window.Find(".pvsgrid tbody tr a").Click();
			app.Window.WaitForAssertion(() => Assert.Equal(["main.cpp", "util.h [ID:1]", "V501"], EditorTabs(app)));
			Assert.Contains("Online documentation: V501", EditorText(app));
			// ReportTabs records only the file tab's path, not the not-found tab or the
			// documentation tab.
			Assert.Equal([workspace + "/src/app/main.cpp"], app.State.ReportTabs);
			// The open file tab reaches the settings file, which the second start restores.
			app.Window.WaitForAssertion(() => Assert.Contains("main.cpp", File.ReadAllText(app.SettingsFile)), TimeSpan.FromSeconds(5));
		}

		await using (var app = await Start(configHome))
		{
			// the code editor's scripts report that they are ready (BlazorMonaco's JS callback)
			var editor = app.Window.FindComponent<StandaloneCodeEditor>();
			// Once OnDidInit is raised by hand here, the saved main.cpp tab appears again.
			await editor.InvokeAsync(() => editor.Instance.EventCallback("OnDidInit", "null"));
			app.Window.WaitForAssertion(() => Assert.Equal(["main.cpp"], EditorTabs(app)), TimeSpan.FromSeconds(5));
		}
	}

	[Fact]
	public async Task AnotherReportClosesThePreviousEditorTabsSoItsFilesAreReadAfresh()
	{
		var workspace = NewWorkspace();
		// again.plog has the same warnings as absolute.plog under another name.
		File.Copy(Path.Combine(workspace, "absolute.plog"), Path.Combine(workspace, "again.plog"));
		await using var app = (await Start()).OpenWorkspace(workspace).OpenReport("absolute.plog");
		app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));
		app.Window.Find(".pvsgrid tbody tr").Click();
		app.Window.WaitForAssertion(() => Assert.Equal(["main.cpp"], EditorTabs(app)));

		// Deleting main.cpp shows whether the next report reads the file again or reuses the old
		// tab.
		File.Delete(Path.Combine(workspace, "src", "app", "main.cpp"));
		app.OpenReport("again.plog");
		// Opening another report closes every editor tab and empties ReportTabs.
		app.Window.WaitForAssertion(() => Assert.Empty(EditorTabs(app)));
		Assert.Empty(app.State.ReportTabs);
		app.Window.Find(".pvsgrid tbody tr").Click();
		// The file is read afresh and is now missing, so the tab opens as not found, with the
		// warning ID.
		app.Window.WaitForAssertion(() => Assert.Equal(["main.cpp [ID:1]"], EditorTabs(app)));
	}

	[Fact]
	public async Task RelativePathIsResolvedWithSourceTreeRootOrAsksForIt()
	{
		var workspace = NewWorkspace();
		await using var app = (await Start()).OpenWorkspace(workspace).OpenReport("marker.plog");
		app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));

		app.Window.Find(".pvsgrid tbody tr").Click();
		// The dialog text is split on whitespace and rejoined with single spaces, so line breaks
		// in the markup do not break the match.
		app.Window.WaitForAssertion(() => Assert.Contains("Could not open the file main.cpp because the Source tree root is not set",
			string.Join(" ", app.Window.Find(".mud-dialog").TextContent.Split((char[])null!, StringSplitOptions.RemoveEmptyEntries))));
		// Cancel leaves the editor without tabs.
		app.Window.FindAll(".mud-dialog button").First(b => b.TextContent.Trim() == "Cancel").Click();
		Assert.Empty(EditorTabs(app));

		// With the workspace as the source tree root, the marked path resolves to the file under
		// src/app.
		await app.Window.InvokeAsync(() => app.State.ChangeSourceTreeRoot(workspace));
		app.Window.Find(".pvsgrid tbody tr").Click();
		app.Window.WaitForAssertion(() => Assert.Equal(["main.cpp"], EditorTabs(app)));
		Assert.Equal(workspace + "/src/app/main.cpp", app.State.ReportTabs.Single());
	}

	[Fact]
	public async Task RowMenuAndHotkeyCopyTheWarningAndItsLinkAndToggleFavorite()
	{
		await using var app = (await Start()).OpenWorkspace(NewWorkspace()).OpenReport("report.plog");
		app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));
		var warning = app.Warnings.Warnings.Single(w => w.Code == "V501");

		app.Window.Find(".pvsgrid tbody tr .mud-menu button").Click();
		app.ClickMenuItem("Copy");
		// Copy puts the warning's GetInfo text on the clipboard, and the test reads it back
		// through Written.
		app.Window.WaitForAssertion(() => Assert.Equal(warning.GetInfo(), Electron.Clipboard.Written?.Text));
		app.Window.Find(".pvsgrid tbody tr .mud-menu button").Click();
		app.ClickMenuItem("Copy documentation link");
		app.Window.WaitForAssertion(() => Assert.Equal(warning.GetCodeLink(), Electron.Clipboard.Written?.Text));

		app.Window.Find(".pvsgrid tbody tr .mud-menu button").Click();
		app.ClickMenuItem("Add to favorites");
		app.Window.WaitForAssertion(() => Assert.True(warning.Favorite));
		app.Window.Find(".pvsgrid tbody tr .mud-menu button").Click();
		app.ClickMenuItem("Remove from favorites");
		app.Window.WaitForAssertion(() => Assert.False(warning.Favorite));

		// grid hotkeys: arrow down selects the next row, Ctrl+C copies it (keydown-listener.js calls OnHotkey)
		Electron.Clipboard.Write(new ElectronNET.API.Entities.Data());
		// ReportTab is found by its desktop type arguments.
		var reportTab = app.Window.FindComponent<ReportTab<DesktopWarningsHelper, DesktopCodeNotFoundTab, DesktopDocumentationTab>>();
		await reportTab.InvokeAsync(() => reportTab.Instance.OnHotkey(40, false, false, false));
		await reportTab.InvokeAsync(() => reportTab.Instance.OnHotkey(67, true, false, false));
		Assert.Equal(warning.GetInfo(), Electron.Clipboard.Written?.Text);
	}

	[Fact]
	public async Task StatisticsCountOpensTheGridFilteredAndHistoryLinkFindsTheWarning()
	{
		await using var app = (await Start()).OpenWorkspace(NewWorkspace()).OpenReport("report.json");
		app.Window.WaitForAssertion(() => Assert.Equal(["V501"], Codes(app)));

		// The count chip on the MISRA C 2023 row opens the grid filtered to that category, with
		// the status set to Undefined.
		app.Window.WaitForAssertion(() => app.Window.FindAll(".statistics-table tr").First(r => r.TextContent.Contains("MISRA C 2023")).QuerySelector(".mud-chip")!.Click());
		app.Window.WaitForAssertion(() => Assert.Equal(["V2575"], Codes(app)));
		Assert.Equal(WarningStatusType.Undefined, app.State.GridStatus);

		var warning = app.Warnings.Warnings.Single(w => w.Code == "V501");
		await app.Window.InvokeAsync(() =>
		{
			warning.ChangeStatus(WarningStatusType.Wontfix, "tester");
			// The status change is announced through NotifyWarningUpdated before the test looks
			// for the history link.
			app.Warnings.NotifyWarningUpdated(null, warning);
		});
		// The link is found by V501's message text. Following it selects V501 even though the grid
		// was filtered to MISRA, and it resets GridStatus to null.
		app.Click("a.mud-link", a => a.TextContent.Contains("Identical sub-expressions"));
		app.Window.WaitForAssertion(() => Assert.Equal("V501", app.Window.Find(".pvsgrid-selected-row td:nth-child(2)").TextContent.Trim()));
		Assert.Equal(warning, app.Warnings.ActiveWarning);
		Assert.Null(app.State.GridStatus);
	}

	[Theory]
	[InlineData("broken.plog")]
	[InlineData("broken.sarif")]
	public async Task UnreadableReportShowsLoadingErrorAndKeepsTheOpenReport(string report)
	{
		await using var app = (await Start()).OpenWorkspace(NewWorkspace()).OpenReport("report.plog");
		// Each broken file fails to load. The error dialog appears, and the header and grid still
		// show report.plog and its V501.
		app.Window.FindAll(".workspace-panel-treeitem .mud-treeview-item-content").First(e => e.TextContent.Trim() == report).DoubleClick();

		app.Window.WaitForAssertion(() => Assert.Contains("Could not load the EVBENOR-Studio log.", app.Window.Find(".mud-dialog").TextContent));
		Assert.Equal("report.plog", app.Window.Find("#report-tab-header").TextContent.Trim());
		Assert.Equal(["V501"], Codes(app));
	}
}
