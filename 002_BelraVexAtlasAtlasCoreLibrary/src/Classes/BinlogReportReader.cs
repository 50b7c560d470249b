/*
 * Reads an MSBuild binary log and turns its NuGet warnings on project files into Atlas warnings.
 * Parse loads the whole log and collects every Warning node that WarningIgnoreFilter keeps.
 * MapAsAtlas converts that list with a fixed severity and status, then passes it through the
 * shared GetUniqueWarnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Build.Logging.StructuredLogger;
using Task = System.Threading.Tasks.Task;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class BinlogReportReader : ReportReaderBase<Warning>
{
	/// <summary>
	/// Anchored with \A and \z, so NU1603 or nu1603 match but NU16030 or XNU1603 do not.
	/// </summary>
	private static readonly Regex NuGetRuleRegex = new(@"\ANU[0-9]{4}\z",
		RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

	public override Task<List<Warning>> Parse(string path, CancellationToken token = default)
	{
		var build = BinaryLog.ReadBuild(path);
		var warnings = new List<Warning>();
		build.VisitAllChildren<Warning>((warning) =>
		{
			if (!WarningIgnoreFilter(warning))
				warnings.Add(warning);
		}, token);
		// All work is done synchronously, so the returned task has already completed.
		return Task.FromResult(warnings);
	}

	public override (List<AtlasWarning> Warnings, Dictionary<Warning, List<string>> Failed) MapAsAtlas(
		List<Warning> data, string reportName)
	{
		var warnings = new List<AtlasWarning>();
		foreach (var binlogWarning in data)
		{
			var file = AtlasUtils.NormalizePath(binlogWarning.File);
			// DefaultOrder counts up from 1 in list order. The project is the warning's .csproj
			// file name without its extension, so App.csproj gives project App.
			var warning = new AtlasWarning
				{
					DefaultOrder = warnings.Count + 1,
					Code = binlogWarning.Code,
					Message = binlogWarning.Text,
					AnalyzerTypes = WarningAnalyzerType.ExternalTools,
					Projects =
					[
						Path.GetFileNameWithoutExtension(file)
					]
				};
			warning.ChangeStatus(GetStatus(binlogWarning), updateModifiers: false);
			warning.ChangeSeverity(GetSeverity(binlogWarning), updateModifiers: false);

			warnings.Add(warning);
		}

		// This reader never reports failed items, so the second value is always empty.
		return (GetUniqueWarnings(warnings), new Dictionary<Warning, List<string>>());
	}

	protected override WarningSeverityType GetSeverity(Warning obj)
	{
		return WarningSeverityType.Major;
	}

	protected override WarningStatusType GetStatus(Warning obj)
	{
		return WarningStatusType.Undefined;
	}

	protected override bool WarningIgnoreFilter(Warning obj)
	{
		// Returns true to drop a warning. A warning is kept only when its code is an NU code, its
		// file ends in .csproj in any letter case, and its text is not blank.
		return !NuGetRuleRegex.IsMatch(obj.Code.AsSpan()) ||
		       !string.Equals(Path.GetExtension(obj.File), ".csproj", StringComparison.OrdinalIgnoreCase) ||
		       string.IsNullOrWhiteSpace(obj.Text);
	}
}
