/*
 * Reads an analyzer report in one of several formats and converts its warnings into Atlas
 * warnings. Parse picks a reader from the file's extension and contents, then drops warnings of
 * summary, module and undefined analyzer types. MapAsAtlas converts each remaining warning through
 * ToAtlasWarning, keeps rejected ones with their SAST ids as failures, and gives new order numbers
 * to warnings whose order repeats an earlier one. It then passes the result to the shared
 * GetUniqueWarnings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PvsReportsLibrary.AnalyzerReport.Implementations;
using PvsReportsLibrary.AnalyzerWarning.Enums;
using PvsReportsLibrary.AnalyzerWarning.Interfaces;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class PVSReportReader : ReportReaderBase<IAnalyzerWarning>
{
	/// <summary>
	/// Warnings whose analyzer type is in this list are removed in Parse and never reach
	/// MapAsAtlas.
	/// </summary>
	private static readonly List<AnalyzerType> IgnoreWarningAnalyzerTypes =
	[
		AnalyzerType.PVSSummary,
		AnalyzerType.Module,
		AnalyzerType.Undefined
	];

	public override Task<List<IAnalyzerWarning>> Parse(string path, CancellationToken token = default)
	{
		// The same reader is used to detect the report format and to read the report, and it is
		// disposed when Parse returns.
		using var reader = new StreamReader(path);
		var report = new AnalyzerReportWorkerFactories()
				.CreateReportReaderFactory()
			.Create(AtlasUtils.GetAnalyzerReportFormatByExtension(path, reader))
				.Read(token);

		return Task.FromResult(report.FindAll(w => !WarningIgnoreFilter(w)));
	}

	public override (List<AtlasWarning> Warnings, Dictionary<IAnalyzerWarning, List<string>> Failed) MapAsAtlas(
		List<IAnalyzerWarning> data, string reportName)
	{
		var warnings = new List<AtlasWarning>();
		var failed = new Dictionary<IAnalyzerWarning, List<string>>();
		var sameOrderList = new HashSet<int>();
		var wrongOrderWarnings = new List<AtlasWarning>();
		
		// The input list is emptied in place, so the caller cannot use its items after this call.
		for (var i = 0; i < data.Count; i++)
		{
			var item = data[i];
			data[i] = null; // после обработки элемента удаляем его для освобождения памяти
			
			var (warning, sastIds) = ToAtlasWarning(item, reportName);
			if (warning != null)
			{
				warnings.Add(warning);
				// HashSet.Add returns false for an order already seen. The first warning with a
				// given number keeps it, and later ones are renumbered below.
				if (!sameOrderList.Add(warning.DefaultOrder))
					wrongOrderWarnings.Add(warning);
			}
			else if (sastIds?.Count > 0)
			{
				// A warning is listed as failed only when ToAtlasWarning returned ids; a rejection
				// with no ids is dropped silently.
				failed.Add(item, sastIds);
			}
		}
		
		// Warnings with a wrong order number are numbered after the highest one
		if (wrongOrderWarnings.Count > 0)
		{
			// Example: orders 1, 2, 2, 3 give a maximum of 3, so the second warning numbered 2
			// becomes 4.
			var maxOrder = warnings.Max(w => w.DefaultOrder);
			foreach (var warning in wrongOrderWarnings)
				warning.DefaultOrder = ++maxOrder;
		}
		
		return (GetUniqueWarnings(warnings), failed);
	}

	protected override WarningStatusType GetStatus(IAnalyzerWarning obj)
	{
		// A warning marked as a false alarm becomes FalsePositive; every other warning stays
		// Undefined.
		return !obj.FalseAlarmMark ? WarningStatusType.Undefined : WarningStatusType.FalsePositive;
	}

	protected override WarningSeverityType GetSeverity(IAnalyzerWarning obj)
	{
		// Level 1 is the most severe. Any level outside 1 to 3, such as 0 or 4, falls back to
		// Info.
		return obj.Level switch
		{
			1 => WarningSeverityType.Critical,
			2 => WarningSeverityType.Major,
			3 => WarningSeverityType.Minor,
			_ => WarningSeverityType.Info,
		};
	}

	protected override bool WarningIgnoreFilter(IAnalyzerWarning obj)
	{
		return IgnoreWarningAnalyzerTypes.Contains(obj.AnalyzerType);
	}

	private static WarningAnalyzerType GetAnalyzerTypeByWarning(IAnalyzerWarning warning)
	{
		// Analyzer types without a case here map to Unknown. MISRAC2012 is refined further in
		// ToAtlasWarning.
		return warning.AnalyzerType switch
		{
			AnalyzerType.x64 => WarningAnalyzerType.Viva64,
			AnalyzerType.General => WarningAnalyzerType.General,
			AnalyzerType.Optimizations => WarningAnalyzerType.Optimization,
			AnalyzerType.CustomerSpecific => WarningAnalyzerType.CustomerSpecific,
			AnalyzerType.MISRAC2012 => WarningAnalyzerType.MISRAC2012,
			AnalyzerType.OWASP => WarningAnalyzerType.OWASP,
			_ => WarningAnalyzerType.Unknown
		};
	}

	/// <summary>
	/// Returns the converted warning with null ids, or null with the ids that caused rejection.
	/// </summary>
	private (AtlasWarning, List<string>) ToAtlasWarning(IAnalyzerWarning warning, string reportName)
	{
		var atlasWarning = new AtlasWarning
		{
			DefaultOrder = warning.DefaultOrder,
			Code = warning.ErrorCode,
			Message = warning.Message,
			Favorite = warning.Favorite,
			FilePath = AtlasUtils.NormalizePath(warning.FileName),
			Projects = warning.ProjectNames.Any() ? warning.ProjectNames.ToList() : [reportName ?? AtlasConsts.DefaultProjectName],
			CodeNext = warning.CodeNext,
			CodePrev = warning.CodePrev,
			CodeCurrent = warning.CodeCurrent,

			AnalyzerTypes = GetAnalyzerTypeByWarning(warning),
			Status = GetStatus(warning)
		};

		// Rejects the warning when parsing finds ids and its analyzer type has an entry in
		// SASTValueByAnalyzerTypes; otherwise the parsed values are attached.
		var sastIds = AtlasUtils.ParseSASTValues(warning.SastId, out var sastValues);
		if (sastIds.Count > 0 && AtlasConsts.SASTValueByAnalyzerTypes.ContainsKey(atlasWarning.AnalyzerTypes))
			return (null, sastIds);
		atlasWarning.SASTValues = sastValues;

		// Positions without a file path are skipped.
		foreach (var position in warning.Positions.Where(p => !string.IsNullOrEmpty(p.FilePath)))
		{
			atlasWarning.Positions.Add(
				new AtlasWarningPosition(AtlasUtils.NormalizePath(position.FilePath), (int)position.LineNumber));
		}

		// When no position has a file, the warning's own file and line become its single position.
		if (atlasWarning.Positions.Count.Equals(0) && !string.IsNullOrEmpty(warning.FileName))
			atlasWarning.Positions.Add(
				new AtlasWarningPosition(AtlasUtils.NormalizePath(warning.FileName), warning.LineNumber));

		//Временное решение, для различения нового, старого Misra и Misra Cpp Rules
		if (warning.AnalyzerType.Equals(AnalyzerType.MISRAC2012))
		{
			// The first standard found in the parsed values wins, checked in this order. If none
			// is found, the raw SastId is reported as a failure.
			if (atlasWarning.SASTValues.ContainsKey(WarningAnalyzerType.MISRAC2023))
				atlasWarning.AnalyzerTypes = WarningAnalyzerType.MISRAC2023;
			else if (atlasWarning.SASTValues.ContainsKey(WarningAnalyzerType.MISRAC2012))
				atlasWarning.AnalyzerTypes = WarningAnalyzerType.MISRAC2012;
			else if (atlasWarning.SASTValues.ContainsKey(WarningAnalyzerType.MISRACpp2023))
				atlasWarning.AnalyzerTypes = WarningAnalyzerType.MISRACpp2023;
			else if (atlasWarning.SASTValues.ContainsKey(WarningAnalyzerType.MISRACpp2008))
				atlasWarning.AnalyzerTypes = WarningAnalyzerType.MISRACpp2008;
			else
				return (null, [warning.SastId]);
		}

		// A positive CWE id adds a CWE entry made of the prefix and the number. TryAdd keeps any
		// CWE value already parsed.
		if (warning.CweId > 0)
			atlasWarning.SASTValues.TryAdd(WarningAnalyzerType.CWE, [$"{AtlasConsts.SASTIdPrefixCWE}{warning.CweId}"]);

		// Each standard found in the SAST values is applied as an extra analyzer type on the
		// warning.
		foreach (var analyzerType in atlasWarning.SASTValues)
		{
			atlasWarning.ApplyAnalyzerType(analyzerType.Key);
		}

		// Status and severity are set last, after the analyzer types are final, and without
		// updating modifiers.
		atlasWarning.ChangeStatus(atlasWarning.Status, updateModifiers: false);
		atlasWarning.ChangeSeverity(GetSeverity(warning), updateModifiers: false);

		return (atlasWarning, null);
	}
}
