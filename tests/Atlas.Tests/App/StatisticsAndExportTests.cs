/*
 * Opens a generated workspace and report in the app host, then checks the statistics table counts
 * and its exports to HTML, CSV, SARIF and MISRA compliance files. It also checks the markup
 * history tab. Markup is changed through the UI or directly on warnings inside InvokeAsync. Each
 * export starts from a row's icon, gets its path from AppHost.Answer, and is read back from disk
 * once its snack appears. Every test builds its own workspace and host.
 */
using System.Net;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Components.History;
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.CodeAnalysis.Sarif;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;

namespace Atlas.Tests.App;

/// <summary>The statistics tab with its exports (HTML, CSV, SARIF, MISRA compliance) and the markup history tab.</summary>
[Collection("App")]
public class StatisticsAndExportTests
{
	/// <summary>A workspace with src/app/main.cpp, the sample report.plog on it, mixed.plog (its paths under the source tree root
	/// marker and a warning of another tool) and many.plog with 60 warnings.</summary>
	private static string NewWorkspace()
	{
		var root = TestData.NewFolder();
		Directory.CreateDirectory(Path.Combine(root, "src", "app"));
		// Line i of main.cpp reads int fi(); // i for i from 1 to 40, so the HTML test can check
		// the exact highlighted and context lines.
		File.WriteAllLines(Path.Combine(root, "src", "app", "main.cpp"), Enumerable.Range(1, 40).Select(i => $"int f{i}(); // {i}"));
		var plog = File.ReadAllText(TestData.Path("report.plog"));
		File.WriteAllText(Path.Combine(root, "report.plog"), plog.Replace("/src/app/", root + "/src/app/"));
		// The L001 warning is inserted before the closing tag, so it becomes the last warning of
		// the report.
		File.WriteAllText(Path.Combine(root, "mixed.plog"), plog.Replace("/src/app/", "|?|/src/app/").Replace("</AnalyzerReport>",
			"<Warning><DefaultOrder>9</DefaultOrder><ErrorCode>L001</ErrorCode><Message>Unused variable</Message><Level>1</Level>" +
			"<AnalyzerType>General</AnalyzerType><FileName>|?|/src/app/main.cpp</FileName><LineNumber>7</LineNumber></Warning></AnalyzerReport>"));
		// Codes cycle by i % 3 and lines by i % 40 + 1. V601 therefore holds the 20 warnings with
		// i = 1, 4, …, 58, and warning m30 (30 % 3 = 0) is a V600.
		File.WriteAllText(Path.Combine(root, "many.plog"), "<AnalyzerReport>" + string.Concat(Enumerable.Range(1, 60).Select(i =>
			$"<Warning><DefaultOrder>{i}</DefaultOrder><ErrorCode>V60{i % 3}</ErrorCode><Message>m{i}</Message><Level>1</Level>" +
			$"<AnalyzerType>General</AnalyzerType><FileName>{root}/src/app/main.cpp</FileName><LineNumber>{i % 40 + 1}</LineNumber></Warning>")) + "</AnalyzerReport>");
		return root;
	}

	private static async Task<AppHost> Start(string workspace, string report = "report.plog") =>
		(await new AppHost().Start()).OpenWorkspace(workspace).OpenReport(report);

	/// <summary>
	/// First takes the earliest row whose text contains the category, so a name that also occurs
	/// inside another row's text matches whichever row comes first.
	/// </summary>
	private static AngleSharp.Dom.IElement Row(AppHost app, string category) =>
		app.Window.FindAll(".statistics-table tbody tr").First(r => r.TextContent.Contains(category));

	private static void ClickIn(AppHost app, string category, string selector) =>
		app.Window.WaitForAssertion(() => Row(app, category).QuerySelector(selector)!.Click());

	private static string[] Cells(AppHost app, string category) => Row(app, category).QuerySelectorAll("td").Select(c => c.TextContent.Trim()).ToArray();

	/// <summary>Clicks an export button of a category, answers the save dialog and waits for the "saved" snack.</summary>
	private static string Export(AppHost app, string category, string button, string path, Action? choose = null)
	{
		// Clearing old snacks first makes the later wait see this export's snack, not one left
		// over from before.
		app.Context.Services.GetRequiredService<ISnackbar>().Clear();
		app.Window.WaitForAssertion(() => Assert.Empty(app.Window.FindAll(".mud-snackbar")));
		AppHost.Answer(path);
		ClickIn(app, category, $".{button}-icon");
		choose?.Invoke();
		app.Window.WaitForElement(".mud-snackbar", TimeSpan.FromSeconds(5));
		return File.ReadAllText(path);
	}

	[Fact]
	public async Task CountsAndPercentsFollowMarkupAndACountOpensTheGridFiltered()
	{
		await using var app = await Start(NewWorkspace());
		// Before any markup, the single warning counts in the first count column and both percents
		// are 0 %.
		app.Window.WaitForAssertion(() => Assert.Equal(["General analysis", "1", "0", "0", "0", "0", "0", "0", "0 %", "0 %", ""], Cells(app, "General analysis")));
		Assert.Equal(["Micro-optimizations", "0", "0", "0", "0", "0", "1", "0", "100 %", "100 %", ""], Cells(app, "Micro-optimizations"));

		// Selects the Identical sub-expressions warning in the grid and changes its status from
		// New to Confirmed in the markup panel.
		app.Click(".pvsgrid tbody td", e => e.TextContent.Trim().StartsWith("Identical"));
		app.Click(".markup-panel .mud-chip", e => e.TextContent.Trim() == "New");
		app.ClickMenuItem("Confirmed");
		// The count moves to the fourth column and the first percent becomes 100 %.
		app.Window.WaitForAssertion(() => Assert.Equal(["General analysis", "0", "0", "0", "1", "0", "0", "0", "100 %", "0 %", ""], Cells(app, "General analysis")));

		// The row's chip opens the grid filtered to Confirmed, and its first row is the V501
		// warning.
		ClickIn(app, "General analysis", ".mud-chip");
		app.Window.WaitForAssertion(() => Assert.Equal(WarningStatusType.Confirmed, app.State.GridStatus));
		Assert.Equal("V501", app.Window.Find(".pvsgrid tbody td:nth-child(2)").TextContent.Trim());
	}

	[Fact]
	public async Task HtmlReportHoldsTitleWarningCodeFragmentAndCommentAndItsSnackOpensFileOrFolder()
	{
		var workspace = NewWorkspace();
		await using var app = await Start(workspace);
		// The comment holds characters that HTML escapes. The export is decoded before the checks
		// so they compare plain text.
		await app.Window.InvokeAsync(() => app.Warnings.Warnings.Single(w => w.Code == "V501").AddComment("Check <this> & that", "tester"));
		var path = Path.Combine(workspace, "out", "report.html");

		var html = WebUtility.HtmlDecode(Export(app, "General analysis", "html", path));
		Assert.Contains("<h1 style=\"text-transform: uppercase;\">Warning markup report</h1>", html);
		Assert.Contains("<h2>report.plog</h2>", html);
		Assert.Contains("Category: General analysis", html);
		Assert.Contains("V501</a><span> Identical sub-expressions", html);
		Assert.Contains("<span class=\"code-line highlighted-line\">int f10(); // 10</span>", html);
		Assert.Contains("int f15(); // 15</span></code>", html);
		Assert.Contains("<td class=\"comment-text-cell\">Check <this> & that</td>", html);

		// The snack buttons are expected to print what they open to the console. Output is
		// captured, and the original writer is restored even if a click throws.
		var console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			app.Click(".mud-snackbar button", b => b.TextContent.Trim() == "Open");
			app.Click(".mud-snackbar button", b => b.TextContent.Trim() == "Open folder");
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Contains($"Open the file: {path}", printed.ToString());
		Assert.Contains($"Show in its folder: {path}", printed.ToString());
	}

	[Fact]
	public async Task CsvHasHeaderAndRowPerWarningWithSastOfTheExportedCategoryAndKeptComments()
	{
		var workspace = NewWorkspace();
		await using var app = await Start(workspace);
		await app.Window.InvokeAsync(() =>
		{
			var warning = app.Warnings.Warnings.Single(w => w.Code == "V501");
			// The tab and line break in this comment become spaces in its CSV cell. The second
			// comment is removed, so only one Comment column appears.
			warning.AddComment("tab\there,\nnew line", "tester");
			warning.AddComment("dropped", "tester");
			warning.RemoveAction(warning.Actions.OfType<WarningCommentAction>().Last());
		});

		var csv = Export(app, "CWE", "csv", Path.Combine(workspace, "cwe.csv")).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(["ID\tCategory\tSAST\tCode\tMessage\tStatus\tSeverity\tProject\tFile\tPath\tComment 1",
			$"1\tCWE\tCWE-570\tV501\tIdentical sub-expressions to the left and to the right of the '==' operator.\tNew\tCritical\tapp,lib\tmain.cpp:10,util.h:20\t" +
			$"{workspace}/src/app/main.cpp:10,{workspace}/src/app/util.h:20\ttab here, new line"], csv);

		// Unlike the CWE export, the Micro-optimizations export has no SAST column.
		csv = Export(app, "Micro-optimizations", "csv", Path.Combine(workspace, "opt.csv")).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal("ID\tCategory\tCode\tMessage\tStatus\tSeverity\tProject\tFile\tPath", csv[0]);
		Assert.StartsWith("2\tMicro-optimizations\tV814\t", csv[1]);
	}

	[Fact]
	public async Task SarifPutsAnalyzerAndOtherToolsInTwoRunsWithPathsRelativeUntilTheSourceTreeRootIsSet()
	{
		var workspace = NewWorkspace();
		await using var app = await Start(workspace, "mixed.plog");

		Task<List<Result>> Sarif(string name) => new SarifReportReader().Parse(Path.Combine(workspace, name));

		Export(app, "General analysis", "sarif", Path.Combine(workspace, "relative.sarif"));
		var results = await Sarif("relative.sarif");
		// V501 lands in the analyzer's run, which has an information URI. L001 lands in a second
		// run named External Tool, which has none.
		Assert.Equal([("V501", "https://codecheck-vendor.example/"), ("L001", null)], results.Select(r => (r.RuleId, r.Run.Tool.Driver.InformationUri?.OriginalString)));
		Assert.Equal("External Tool", results[1].Run.Tool.Driver.Name);
		var location = results[0].Locations[0].PhysicalLocation.ArtifactLocation;
		// While the source tree root is unset, the |?| marker stays unresolved, so the path is
		// relative to the %SRCROOT% base.
		Assert.Equal(("src/app/main.cpp", "%SRCROOT%"), (location.Uri.OriginalString, location.UriBaseId));

		// Once the root is set, the same warning gets an absolute file URI and no base id.
		await app.Window.InvokeAsync(() => app.State.ChangeSourceTreeRoot(workspace));
		Export(app, "General analysis", "sarif", Path.Combine(workspace, "absolute.sarif"));
		location = (await Sarif("absolute.sarif"))[0].Locations[0].PhysicalLocation.ArtifactLocation;
		Assert.Equal((new Uri($"{workspace}/src/app/main.cpp"), (string?)null), (location.Uri, location.UriBaseId));

		// The export's batches hold every warning once, also where rounding leaves the last batches empty.
		Assert.Equal(Enumerable.Range(1, 7), Enumerable.Range(1, 7).ToList().GetBatchesByTotalCount(5, 1).SelectMany(b => b));
	}

	[Fact]
	public async Task MisraReportAsksForGrpFileAndShowsGuidelinesWithComplianceFromTheWarnings()
	{
		var workspace = NewWorkspace();
		await using var app = await Start(workspace);
		void Choose(string button) => app.Click(".mud-dialog button", b => b.TextContent.Trim() == button);

		// Cancel in the first dialog must close it without any export.
		ClickIn(app, "MISRA C 2023", ".misra-icon");
		Choose("Cancel");
		app.Window.WaitForAssertion(() => Assert.Empty(app.Window.FindAll(".mud-dialog")));

		// Answering No skips the grp file: the third cell of the rule row stays empty and the
		// report says Not compliant.
		var html = Export(app, "MISRA C 2023", "misra", Path.Combine(workspace, "misra.html"), () => Choose("No"));
		Assert.Contains("Guidelines: <b>MISRA C 2023</b>", html);
		Assert.Contains("<tr><td>Rule 17.7</td><td>Required</td><td></td><td>Violations</td></tr>", html);
		Assert.Contains("Not compliant", html);

		// Answering Yes asks for a grp file, uploaded through the InputFile component. Its
		// Mandatory entry for Rule 17.7 fills the third cell.
		html = Export(app, "MISRA C 2023", "misra", Path.Combine(workspace, "misra-grp.html"), () =>
		{
			Choose("Yes");
			app.Window.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromText("Rule 17.7 Mandatory\n", "grp.txt"));
		});
		Assert.Contains("<tr><td>Rule 17.7</td><td>Required</td><td>Mandatory</td><td>Violations</td></tr>", html);
	}

	[Fact]
	public async Task HistoryShowsFiftyActionsAPageSearchesCodeOrAuthorFiltersKindsAndLinksToTheWarning()
	{
		await using var app = await Start(NewWorkspace(), "many.plog");
		var history = app.Window.FindComponent<MarkupHistoryTab>();
		// NotifyWarningUpdated signals the change, so the history is expected to list the new
		// status change and comment.
		await app.Window.InvokeAsync(() =>
		{
			var warning = app.Warnings.Warnings.Single(w => w.Message == "m30");
			warning.ChangeStatus(WarningStatusType.Confirmed, "tester");
			warning.AddComment("seen", "tester");
			app.Warnings.NotifyWarningUpdated(null, warning);
		});
		int Entries() => history.FindAll(".mud-paper").Count;

		// There are 62 entries in all: 50 on page one and 12 on page two.
		history.WaitForAssertion(() => Assert.Equal(50, Entries()));
		history.FindAll(".mud-pagination button").First(b => b.TextContent.Trim() == "2").Click();
		history.WaitForAssertion(() => Assert.Equal(12, Entries()), TimeSpan.FromSeconds(10));

		// V601 matches 20 warnings. m30 is a V600, so its two extra entries do not count here.
		history.Find("input").Input("V601");
		history.WaitForAssertion(() => Assert.Equal(20, Entries()), TimeSpan.FromSeconds(10));
		// Only the status change and the comment made by tester match.
		history.Find("input").Input("tester");
		history.WaitForAssertion(() => Assert.Equal(2, Entries()), TimeSpan.FromSeconds(10));
		// The Status changes chip hides that kind of entry, leaving only the comment seen.
		history.FindAll(".mud-chip").First(c => c.TextContent.Trim() == "Status changes").Click();
		history.WaitForAssertion(() => Assert.Equal(["seen"], history.FindAll(".mud-paper .mud-typography-body2").Select(t => t.TextContent.Trim())));

		// The entry's link makes m30 the active warning and shows it in the markup panel.
		history.Find("a.mud-link").Click();
		app.Window.WaitForAssertion(() => Assert.Equal("m30", app.Warnings.ActiveWarning?.Message));
		Assert.Contains("m30", app.Window.Find(".markup-panel").TextContent);
	}
}
