/*
 * Runs MisraComplianceReportCreator with a stub host and an optional in-memory GRP file, and
 * writes the HTML report to a fresh temp path. The tests then match whole table rows and the
 * summary text. Warnings carry a single MISRA C 2012 SAST id and a status. A malformed or illegal
 * GRP line must throw AtlasError and leave no report file behind.
 */
using System.Text;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;

namespace Atlas.Tests.UI;

public class MisraComplianceReportTests
{
	/// <summary>
	/// This stub host has empty paths and file providers that hold nothing.
	/// </summary>
	private sealed class TestHost : IWebHostEnvironment
	{
		public string WebRootPath { get; set; } = "";
		public IFileProvider WebRootFileProvider { get; set; } = new NullFileProvider();
		public string ApplicationName { get; set; } = "Atlas.Tests";
		public IFileProvider ContentRootFileProvider { get; set; } = new NullFileProvider();
		public string ContentRootPath { get; set; } = "";
		public string EnvironmentName { get; set; } = "Development";
	}

	/// <summary>
	/// Each OpenReadStream call returns a new stream over the same text; maxAllowedSize is ignored.
	/// </summary>
	private sealed class GrpFile(string text) : IBrowserFile
	{
		public string Name => "grp.txt";
		public DateTimeOffset LastModified => DateTimeOffset.Now;
		public long Size => Encoding.UTF8.GetByteCount(text);
		public string ContentType => "text/plain";
		public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) =>
			new MemoryStream(Encoding.UTF8.GetBytes(text));
	}

	private static AtlasWarning Warning(string sastId, WarningStatusType status) => new()
	{
		AnalyzerTypes = WarningAnalyzerType.MISRAC2012,
		Status = status,
		SASTValues = { [WarningAnalyzerType.MISRAC2012] = [sastId] }
	};

	/// <summary>
	/// Create must report success before the written file is read back.
	/// </summary>
	private static async Task<string> Create(List<AtlasWarning> warnings, string? grp, string savePath)
	{
		Assert.True(await new MisraComplianceReportCreator(new TestHost())
			.Create(warnings, GridCategoryType.MISRAC2012, savePath, grp is null ? null : new GrpFile(grp)));
		return await File.ReadAllTextAsync(savePath);
	}

	/// <summary>
	/// The row is built with its exact markup, so Contains matches a whole row and not stray text.
	/// </summary>
	private static string Row(string guideline, string category, string recategorization, string compliance) =>
		$"<tr><td>{guideline}</td><td>{category}</td><td>{recategorization}</td><td>{compliance}</td></tr>";

	[Fact]
	public async Task ReportWithoutGrpShowsComplianceOfEachGuidelineAndIsNotCompliant()
	{
		var html = await Create(
		[
			Warning("MISRA-C-2012-17.7", WarningStatusType.Confirmed),
			Warning("MISRA-C-2012-17.7", WarningStatusType.Undefined),
			Warning("MISRA-C-2012-2.7", WarningStatusType.FalsePositive),
			Warning("MISRA-C-2012-1.3", WarningStatusType.Resolved),
			Warning("MISRA-C-2012-Dir-4.7", WarningStatusType.Wontfix)
		], null, Path.Combine(TestData.NewFolder(), "misra.html"));

		// Rule 17.7 has one Confirmed and one Undefined warning, and the row expects Violations.
		// False positive and Wontfix warnings expect Deviations, a Resolved one Compliant, and
		// Rule 1.1, which has no warning, Not Supported.
		Assert.Contains(Row("Rule 17.7", "Required", "", "Violations"), html);
		Assert.Contains(Row("Rule 2.7", "Advisory", "", "Deviations"), html);
		Assert.Contains(Row("Rule 1.3", "Required", "", "Compliant"), html);
		Assert.Contains(Row("Directive 4.7", "Required", "", "Deviations"), html);
		Assert.Contains(Row("Rule 1.1", "Required", "", "Not Supported"), html);
		Assert.Contains("MISRA C 2012", html);
		Assert.Contains("Not compliant", html);
		// The violation count comes from Rule 17.7 (required). The deviation counts come from
		// Directive 4.7 (required) and Rule 2.7 (advisory).
		Assert.Contains("There were violations of 1 required guideline. There were deviations of 1 required guideline, 1 advisory guideline.", html);
	}

	[Fact]
	public async Task GrpFileRecategorizesGuidelinesInTheReport()
	{
		var html = await Create(
		[
			Warning("MISRA-C-2012-2.7", WarningStatusType.Confirmed),
			Warning("MISRA-C-2012-17.7", WarningStatusType.Wontfix)
		], "Rule 2.7 Disapplied\n\nDir 4.1 = mandatory\r\nRule 17.7, Required\n", Path.Combine(TestData.NewFolder(), "misra.html"));

		// Once disapplied, Rule 2.7 shows Disapplied compliance, even though its warning is
		// Confirmed.
		Assert.Contains(Row("Rule 2.7", "Advisory", "Disapplied", "Disapplied"), html);
		Assert.Contains(Row("Directive 4.1", "Required", "Mandatory", "Not Supported"), html);
		Assert.Contains(Row("Rule 17.7", "Required", "Required", "Deviations"), html);
		// The overall verdict must be Compliant: the only required guideline, 17.7, has just a
		// Wontfix deviation, and 2.7 is disapplied.
		Assert.Contains(">Compliant</b>", html);
	}

	/// <summary>
	/// The cases cover an unknown guideline number, recategorizations that must be rejected, and a
	/// line with no Rule or Dir prefix.
	/// </summary>
	[Theory]
	[InlineData("Rule 99.1 Advisory")]
	[InlineData("Rule 17.7 Disapplied")]
	[InlineData("Rule 9.1 Required")]
	[InlineData("Rule 2.7 Optional")]
	[InlineData("17.7 Advisory")]
	public async Task GrpLineWithUnknownGuidelineOrIllegalRecategorizationIsRefused(string line)
	{
		var savePath = Path.Combine(TestData.NewFolder(), "misra.html");
		var creator = new MisraComplianceReportCreator(new TestHost());

		await Assert.ThrowsAsync<AtlasError>(() =>
			creator.Create([Warning("MISRA-C-2012-17.7", WarningStatusType.Confirmed)], GridCategoryType.MISRAC2012, savePath, new GrpFile(line)));
		// A refused GRP file must leave no report at the save path.
		Assert.False(File.Exists(savePath));
	}
}
