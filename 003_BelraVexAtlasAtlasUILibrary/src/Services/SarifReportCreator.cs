/*
 * Exports warnings to a SARIF log file at filePath. Create first fetches each warning's comments
 * from the map manager, then SaveInternal turns each warning into a SARIF result with locations,
 * localized status and severity, and any comments. Each result goes into one of two runs, chosen
 * by its diagnostic code. Work is done in batches with a cancellation check between batches.
 * Failures come back as a tuple instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis.Sarif;
using Newtonsoft.Json;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public class SarifReportCreator
{
    private readonly PVSMapManager _pvsMapManager;
    private readonly IUserContainer _userContainer;
    private readonly AtlasLocalizationProvider _localizer;

    /// <summary>
    /// Shape of one comment entry in a result's property bag. It is serialized with the JSON names
    /// user, text and timestamp.
    /// </summary>
    private class ResultComment
    {
        [JsonProperty("user")]
        public string Author { get; set; }

        [JsonProperty("text")]
        public string Comment { get; set; }

        [JsonProperty("timestamp")]
        public DateTime Date { get; set; }
    }
    
    public SarifReportCreator(
        AtlasLocalizationProvider localizer,
        PVSMapManager pvsMapManager,
        IUserContainer userContainer)
    {
        _localizer = localizer;
        _pvsMapManager = pvsMapManager;
        _userContainer = userContainer;
    }

    /// <summary>
    /// Returns (true, null) on success and (false, error) on failure. A cancelled export returns
    /// (false, null), so callers tell cancellation apart by the null Error.
    /// </summary>
    public async Task<(bool Success, Exception Error)> Create(
        IReportStateContainer reportStateContainer,
        IEnumerable<AtlasWarning> warningsRaw,
        string filePath,
        LoadingCircleParameters loadingParameters,
        CancellationToken token = default)
    {
        // The warnings are put into a list once, so the comment lookup and the save both work on
        // the same items without enumerating the source twice.
        var warnings = warningsRaw.ToList();

        var (comments, exception) = await _pvsMapManager.GetWarningComments(
            reportStateContainer,
            warnings,
            "SARIF", 
            token);
        
        // If the comment lookup fails, the method returns before anything is written.
        if (exception != null)
        {
            return (false, exception);
        }

        try
        {
            await SaveInternal(reportStateContainer, warnings, comments, filePath, loadingParameters, token);
            return (true, null);
        }
        catch (OperationCanceledException)
        {
            // Removes whatever file already exists at filePath, so a cancelled export leaves no
            // file there.
            UIUtils.DeleteFileIfExists(filePath);
            return (false, null);
        }
        catch (Exception e)
        {
            return (false, e);
        }
    }

    private async Task SaveInternal(
        IReportStateContainer reportStateContainer,
        List<AtlasWarning> warnings,
        CommentsDictionary comments, 
        string filePath,
        LoadingCircleParameters loadingParameters,
        CancellationToken token)
    {
        var pvsRun = CreatePVSRun();
        var externalRun = CreateExternalRun();

        // Each batch starts with a 10 ms await and a cancellation check. Cancelling therefore
        // takes effect only between batches, never partway through one.
        foreach (List<AtlasWarning> batch in warnings.GetBatchesByTotalCount(UIConsts.GridSarifBatchTotalPieces, UIConsts.GridSarifMinBatchThresholdCount))
        {
            await Task.Delay(10);
            token.ThrowIfCancellationRequested();
            
            foreach (AtlasWarning warning in batch)
            {
                var diagnostic = new Result
                {
                    RuleId = warning.Code,
                    Level = FailureLevel.Warning,
                    Message = new Message
                    {
                        Text = warning.Message
                    },
                };
                
                foreach (AtlasWarningPosition position in warning.Positions)
                {
                    // Locations is created on the first position, so a warning with no positions
                    // keeps Locations null rather than an empty list.
                    diagnostic.Locations ??= [];
                    
                    // With a map loaded, the stored path is used as is. Otherwise the path is
                    // rewritten against the current source tree root and base path.
                    var positionPath = reportStateContainer.IsPVSMapLoaded ? position.FilePath : position.FilePath.ApplySourceTreeRootToPath(
                        reportStateContainer.GetCurrentSourceTreeRoot(),
                        true,
                        reportStateContainer.GetCurrentBasePath(),
                        false);
                    // An absolute path gets an absolute URI and no base id. A relative path such
                    // as "src/a.cpp" is tagged with the base-id key so readers can resolve it.
                    var uriKind = positionPath.IsAbsolutePath() ? UriKind.Absolute : UriKind.Relative;
                    
                    diagnostic.Locations.Add(new Location
                    {
                        PhysicalLocation = new PhysicalLocation
                        {
                            ArtifactLocation = new ArtifactLocation
                            {
                                Uri = new Uri(positionPath, uriKind),
                                UriBaseId = uriKind.Equals(UriKind.Absolute) ? null : UIConsts.SARIFReportRelativeUriBaseIdPropertyKey
                            },
                            Region = new Region
                            {
                                StartLine = position.LineNumber,
                                StartColumn = 1,
                                EndLine = position.LineNumber,
                                EndColumn = 1
                            }
                        }
                    });
                }

                // Status and severity are stored as localized text, so the exported values depend
                // on the localizer's current language.
                diagnostic.SetProperty(UIConsts.SARIFReportStatusPropertyKey, _localizer.GetLocalizedWarningStatusType(warning.Status));
                diagnostic.SetProperty(UIConsts.SARIFReportSeverityPropertyKey, _localizer.GetLocalizedWarningSeverityType(warning.Severity));

                // Comments are keyed by DbId. The property is added only when the warning has at
                // least one comment.
                if (comments.TryGetValue(warning.DbId, out var commentActions) && commentActions.Count > 0)
                {
                    diagnostic.SetProperty(
                        UIConsts.SARIFReportCommentsPropertyKey,
                        commentActions.Select(
                            action => new ResultComment
                            {
                                Date = _userContainer.GetUserDate(action.Date, true),
                                Author = action.Author,
                                Comment = action.Comment
                            }).ToList());
                }
                
                // Results are split by diagnostic code. Each result also points back to the run
                // that holds it.
                var run = UIUtils.IsPVSDiagnosticCode(warning.Code) ? pvsRun : externalRun;
                run.Results.Add(diagnostic);
                diagnostic.Run = run;
            }
        }

        await Task.Delay(10);
        token.ThrowIfCancellationRequested();
        
        // Past the final cancellation check, the cancel button is disabled, because the save below
        // takes no token and cannot be cancelled.
        loadingParameters?.DisableCancelButton();
               
        // Runs without results are left out. If both are empty, the log is written with an empty
        // Runs list.
        var runs = new List<Run>();
        if (pvsRun?.Results?.Count > 0)
            runs.Add(pvsRun);
        if (externalRun?.Results?.Count > 0)
            runs.Add(externalRun);
        
        new SarifLog
        {
            Version = SarifVersion.Current,
            Runs = runs
        }.Save(filePath);
    }

    /// <summary>
    /// Run for codes that IsPVSDiagnosticCode accepts. Its information URI is built from the user's
    /// language.
    /// </summary>
    private Run CreatePVSRun()
    {
        return new Run
        {
            Tool = new Tool
            {
                Driver = new ToolComponent
                {
                    Name = "PVS-Studio",
                    InformationUri = new Uri(UIUtils.GetEVBENORSiteUrl(_userContainer.Language))
                }
            },
            Results = []
        };
    }

    /// <summary>
    /// Run that holds every result whose code IsPVSDiagnosticCode rejects.
    /// </summary>
    private static Run CreateExternalRun()
    {
        return new Run
        {
            Tool = new Tool
            {
                Driver = new ToolComponent
                {
                    Name = "External Tool"
                }
            },
            Results = []
        };
    }
}
