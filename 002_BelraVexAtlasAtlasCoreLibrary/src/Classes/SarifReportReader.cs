/*
 * Reads SARIF JSON into SDK Result objects and converts them to AtlasWarning records. Parse and
 * ParseContent deserialize a log and hand it to ParseInternal. ParseInternal flattens the results
 * of all runs, tags each result with its Run and drops those that WarningIgnoreFilter flags. Parse
 * hides failures behind an empty list, while ParseContent returns the exception. MapAsAtlas turns
 * each usable result into a warning through ToAtlasWarning. GetRules reads rule descriptors from
 * the runs attached during parsing, so it needs results that came through ParseInternal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.Sarif;
using Newtonsoft.Json;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class SarifReportReader : ReportReaderBase<Result> {
    public override async Task<List<Result>> Parse(string path, CancellationToken token = default) {
        try {
            string content = await File.ReadAllTextAsync(path, token);

            var (data, _) = await this.ParseInternal(JsonConvert.DeserializeObject<SarifLog>(content));
            
            return data;
        } catch (Exception) {
            return [];
        }
    }

    public async Task<(List<Result> Data, Exception Error)> ParseContent(string content) {
        try {
            return await this.ParseInternal(JsonConvert.DeserializeObject<SarifLog>(content));
        } catch (Exception e) {
            return ([], e);
        }
    }

    private async Task<(List<Result> Data, Exception Error)> ParseInternal(SarifLog sarifLog) {
        // A null log, as deserialized from the JSON text null, or a log without runs is not an
        // error: the result is an empty list and a null exception.
        if (sarifLog?.Runs == null)
            return ([], null);

        List<Result> results = [];
        foreach (Run run in sarifLog.Runs) {
            foreach (Result result in run.Results ?? []) {
                // GetRules later groups on this back-reference to the owning run; without it no
                // rules can be found for the result.
                result.Run = run;
                results.Add(result);
            }
        }

        // Keeps the results the filter does not flag, applied after every run has been flattened.
        return (results.FindAll(r => !this.WarningIgnoreFilter(r)), null);
    }


    public override (List<AtlasWarning> Warnings, Dictionary<Result, List<string>> Failed) MapAsAtlas(
        List<Result> data, string reportName) {
        List<AtlasWarning> warnings = [];
        Dictionary<Result, List<string>> errorWarnings = [];

        // Order numbers count only the warnings actually produced: if results 1 and 3 of three are
        // valid, they get 1 and 2.
        int defaultOrder = 1;

        for (int i = 0; i < data.Count; i++) {
            Result result = data[i];
            // Clears each slot of the caller's list as it is read, so after the call the list
            // holds only nulls and must not be reused.
            data[i] = null;
            
            // Results lacking a rule id or message text are dropped silently and appear in neither
            // returned collection.
            if (string.IsNullOrWhiteSpace(result?.RuleId))
                continue;
            
            if (string.IsNullOrWhiteSpace(result.Message?.Text))
                continue;

            try {
                var (warning, errors) = this.ToAtlasWarning(result, defaultOrder, reportName);

                if (warning != null) {
                    warnings.Add(warning);
                    defaultOrder++;
                } else if (errors?.Count > 0) {
                    errorWarnings.Add(result, errors);
                }
            } catch (Exception e) {
                errorWarnings.Add(result, [e.Message]);
            }
        }

        return (ReportReaderBase.GetUniqueWarnings(warnings), errorWarnings);
    }

    /// <summary>
    /// Collects rule descriptors from each distinct run referenced by the results. A run with no
    /// surviving results contributes no rules, and the same id in two runs yields two entries.
    /// Missing texts become empty strings, and the default severity is null when the rule has no
    /// default configuration.
    /// </summary>
    public List<DiagnosticRule> GetRules(List<Result> data) => data
        .Where(d => d.Run is not null)
        .GroupBy(d => d.Run)
        .SelectMany(run => run.Key.Tool?.Driver?.Rules ?? Enumerable.Empty<ReportingDescriptor>())
        .Where(rule => !string.IsNullOrWhiteSpace(rule?.Id))
        .Select(rule => new DiagnosticRule(
            rule.Id,
            rule.ShortDescription?.Text ?? string.Empty,
            rule.FullDescription?.Text ?? string.Empty,
            rule.HelpUri?.OriginalString ?? string.Empty,
            rule.Tags?.ToList() ?? [],
            rule.DefaultConfiguration != null ? GetSeverityByLevel(rule.DefaultConfiguration.Level) : null)
        )
        .ToList();

    protected override WarningStatusType GetStatus(Result obj) => WarningStatusType.Undefined;

    protected override WarningSeverityType GetSeverity(Result obj)
        => GetSeverityByLevel(obj.Level);

    /// <summary>
    /// Error maps to Blocker, Warning to Critical and Note to Info; any other level, such as None,
    /// also maps to Critical.
    /// </summary>
    private static WarningSeverityType GetSeverityByLevel(FailureLevel level) => level switch {
        FailureLevel.Error => WarningSeverityType.Blocker,
        FailureLevel.Warning => WarningSeverityType.Critical,
        FailureLevel.Note => WarningSeverityType.Info,
        _ => WarningSeverityType.Critical
    };

    protected override bool WarningIgnoreFilter(Result obj) {
        var suppressions = obj.Suppressions;
        if (suppressions is null || suppressions.Count.Equals(0))
            return false;

        if (suppressions.All(s => s.Status.Equals(SuppressionStatus.Rejected)))
            return false;

        return suppressions.Any(s => s.TryGetProperty("suppressionType", out string suppressionType) &&
                                     suppressionType == "Pragma Directive");
    }

    private (AtlasWarning Warning, List<string> Errors) ToAtlasWarning(Result result,
        int defaultOrder, string reportName) {
        AtlasWarning warning = new AtlasWarning {
            DefaultOrder = defaultOrder,
            Code = result.RuleId,
            Message = result.Message.Text,
            AnalyzerTypes = WarningAnalyzerType.ExternalTools,
        };
        
        // A null report name falls back to the default project name.
        warning.Projects.Add(reportName ?? AtlasConsts.DefaultProjectName);
        
        if (result.Locations?.Count > 0) {
            foreach (Location? resultLocation in result.Locations) {
                Uri uri = resultLocation?.PhysicalLocation?.ArtifactLocation?.Uri;

                if (uri != null) {
                    var filePath = AtlasUtils.NormalizePath(AtlasUtils.GetUriFilePath(uri));

                    if (warning.Positions.Count.Equals(0)) {
                        warning.FilePath = filePath;
                    }
                    
                    var position = new AtlasWarningPosition(
                        filePath,
                        resultLocation.PhysicalLocation.Region?.StartLine ?? 0
                    );
                    
                    warning.Positions.Add(position);
                }
            }
        }

        // Status and severity are set through ChangeStatus and ChangeSeverity under a fixed author
        // name rather than by direct assignment, with relations updated and modifiers not.
        warning.ChangeStatus(warning.Status, "EVBENOR-Studio", updateRelations: true, updateModifiers: false);
        warning.ChangeSeverity(this.GetSeverity(result), "EVBENOR-Studio", updateRelations: true, updateModifiers: false);

        return (warning, null);
    }
}
