/*
 * Checks each report reader by calling Parse on a sample file and passing the result to
 * MapAsAtlas, which splits it into mapped warnings and failed entries. The PVS reader is checked
 * on its plog and json samples, on an inline report with an unknown SAST id and on an extension it
 * refuses. The SARIF and binlog readers are each checked once. Parse always runs first, because
 * its result is the only input MapAsAtlas gets.
 */
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace Atlas.Tests.Core;

public class ReportReaderTests
{
	[Theory]
	[InlineData("report.plog")]
	[InlineData("report.json")]
	public async Task AnalyzerReportGivesWarningsWithoutSummaryRowsAndDuplicates(string file)
	{
		var reader = new PVSReportReader();
		// MapAsAtlas returns a tuple: the warnings it could map, and the entries it could not.
		var (warnings, failed) = reader.MapAsAtlas(await reader.Parse(TestData.Path(file)), "report");

		Assert.Empty(failed);
		// Exactly these three codes must come out of either sample. Order() makes the check
		// independent of the order the reader emits warnings in.
		Assert.Equal(["V2575", "V501", "V814"], warnings.Select(w => w.Code).Order());

		var identical = warnings.Single(w => w.Code == "V501");
		Assert.Equal(501, identical.CodeNumber);
		// V501 must carry two projects and two positions, so the reports found in several places
		// end up as one warning.
		Assert.Equal(["app", "lib"], identical.Projects);
		Assert.Equal([("/src/app/main.cpp", 10), ("/src/app/util.h", 20)], identical.Positions.Select(p => (p.FilePath, p.LineNumber)));
		Assert.Equal(WarningSeverityType.Critical, identical.Severity);
		Assert.Equal(WarningStatusType.Undefined, identical.Status);
		// AnalyzerTypes is a flag set. The CWE flag added to General is also the key under which
		// SASTValues holds the CWE id.
		Assert.Equal(WarningAnalyzerType.General | WarningAnalyzerType.CWE, identical.AnalyzerTypes);
		Assert.Equal(["CWE-570"], identical.SASTValues[WarningAnalyzerType.CWE]);

		var falseAlarm = warnings.Single(w => w.Code == "V814");
		Assert.Equal(WarningStatusType.FalsePositive, falseAlarm.Status);
		Assert.Equal(WarningSeverityType.Major, falseAlarm.Severity);
		Assert.True(falseAlarm.Favorite);
		Assert.Equal(WarningAnalyzerType.Optimization, falseAlarm.AnalyzerTypes);
		Assert.Equal([("/src/app/util.h", 5)], falseAlarm.Positions.Select(p => (p.FilePath, p.LineNumber)));

		var misra = warnings.Single(w => w.Code == "V2575");
		Assert.Equal(WarningAnalyzerType.MISRAC2023, misra.AnalyzerTypes);
		Assert.Equal(WarningSeverityType.Minor, misra.Severity);

		// Freshly read warnings must hold no pending edits: every state must be Unchanged, and
		// ActionsStateChanged must be false.
		Assert.DoesNotContain(warnings, w => w.ActionsStateChanged || w.State != EntityStateType.Unchanged);
	}

	[Fact]
	public async Task UnknownSastIdOfASastCategoryFailsTheWarning()
	{
		var folder = TestData.NewFolder();
		var path = Path.Combine(folder, "owasp.json");
		// The inline report has two OWASP warnings that differ only in SastId. XYZ-1 is not an
		// OWASP id, but OWASP-2.1 is.
		await File.WriteAllTextAsync(path, """
			{ "version": 3, "warnings": [
			  { "DefaultOrder": 1, "ErrorCode": "V5601", "Message": "m", "Level": 1, "AnalyzerType": "OWASP", "FileName": "/a.cs", "LineNumber": 1, "SastId": "XYZ-1" },
			  { "DefaultOrder": 2, "ErrorCode": "V5602", "Message": "m", "Level": 1, "AnalyzerType": "OWASP", "FileName": "/a.cs", "LineNumber": 2, "SastId": "OWASP-2.1" } ] }
			""");

		var reader = new PVSReportReader();
		var (warnings, failed) = reader.MapAsAtlas(await reader.Parse(path), "owasp");

		// The bad warning lands in failed, with its rejected SAST id as the value. The other
		// warning still maps (next line), so one bad entry does not fail the whole report.
		Assert.Equal(["XYZ-1"], failed.Single().Value);
		Assert.Equal(WarningAnalyzerType.OWASP, warnings.Single().AnalyzerTypes);
	}

	[Fact]
	public async Task UnsupportedExtensionIsRefused()
	{
		// The PVS reader goes by the file extension, so a .sarif path must throw and not be
		// parsed.
		await Assert.ThrowsAsync<NotSupportedException>(() => new PVSReportReader().Parse(TestData.Path("report.sarif")));
	}

	[Fact]
	public async Task SarifLogGivesResultsWithLevelsAndWithoutPragmaSuppressions()
	{
		var reader = new SarifReportReader();
		var (warnings, _) = reader.MapAsAtlas(await reader.Parse(TestData.Path("report.sarif")), "report.sarif");

		Assert.Equal(2, warnings.Count);
		var unused = warnings.Single(w => w.Code == "L001");
		Assert.Equal(WarningSeverityType.Critical, unused.Severity);
		Assert.Equal(("/src/app/main.cpp", 7), (unused.Positions[0].FilePath, unused.Positions[0].LineNumber));
		Assert.Equal(WarningSeverityType.Blocker, warnings.Single(w => w.Code == "L002").Severity);
		// SARIF results are always tagged ExternalTools, whatever their rule.
		Assert.All(warnings, w => Assert.Equal(WarningAnalyzerType.ExternalTools, w.AnalyzerTypes));
	}

	[Fact]
	public async Task BinlogGivesNuGetWarningsOfProjects()
	{
		var reader = new BinlogReportReader();
		var (warnings, _) = reader.MapAsAtlas(await reader.Parse(TestData.Path("restore.binlog")), "restore.binlog");

		// Assert.Single both checks that there is exactly one warning and returns it.
		var warning = Assert.Single(warnings);
		Assert.Equal("NU1504", warning.Code);
		Assert.Equal(["tiny"], warning.Projects);
		Assert.Equal(WarningSeverityType.Major, warning.Severity);
	}
}
