/*
 * Builds CSV report rows for a set of warnings. Create copies the warnings into a list and asks
 * the map manager for their comments under the "CSV" key. It then passes everything to the
 * subclass's SaveInternal, which writes the file and can use GetHeaderRow and GetDataRow for its
 * rows. Both row builders take the same sast flag and comments dictionary, so header and data
 * columns line up.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public abstract class CSVReportCreatorBase : ICSVReportCreator
{
    protected readonly PVSMapManager _evbenorMapManager;
    protected readonly AtlasLocalizationProvider _localizer;

    protected abstract Task SaveInternal(IReportStateContainer reportStateContainer, List<AtlasWarning> warnings, CommentsDictionary comments,
        string filePath, GridCategoryType category, bool sast, LoadingCircleParameters loadingParameters, CancellationToken token);

    public CSVReportCreatorBase(AtlasLocalizationProvider localizer, PVSMapManager evbenorMapManager)
    {
        _localizer = localizer;
        _evbenorMapManager = evbenorMapManager;
    }

    public async Task<(bool result, Exception ex)> Create(IReportStateContainer reportStateContainer, IEnumerable<AtlasWarning> warningsRaw, string filePath,
        GridCategoryType category, bool sast, LoadingCircleParameters loadingParameters, CancellationToken token = default)
    {   
        // The input is enumerated once here, so the comment lookup and SaveInternal both work on
        // the same list.
        var warnings = warningsRaw.ToList();
        var (comments, error) = await _evbenorMapManager.GetWarningComments(reportStateContainer, warnings, "CSV", token);
        // If the comment lookup fails, no file is written, and its error is returned as the
        // exception.
        if (error != null)
            return (false, error);

        try
        {
            await SaveInternal(reportStateContainer, warnings, comments, filePath, category, sast, loadingParameters, token);
            return (true, null);
        }
        catch(OperationCanceledException)
        {
            // On cancellation the partly written file is removed, and the result is (false, null),
            // which lets callers tell cancellation apart from an error.
            UIUtils.DeleteFileIfExists(filePath);
            return (false, null);
        }
        catch (Exception ex)
        {
            // Other failures are returned rather than rethrown, and any partial file is left on
            // disk.
            return (false, ex);
        }
    }

    protected List<string> GetHeaderRow(bool sast, CommentsDictionary comments)
    {
        var row = new List<string>();

        row.Add(_localizer.ReportTab_GridColumn_ID);
        row.Add(_localizer.WarningCategory);
        // The SAST column goes in third position only when sast is set; GetDataRow must get the
        // same flag or the columns shift.
        if (sast)
            row.Add(_localizer.ReportTab_GridColumn_SAST);
        row.Add(_localizer.ReportTab_GridColumn_Code);
        row.Add(_localizer.ReportTab_GridColumn_Message);
        row.Add(_localizer.WarningStatus);
        row.Add(_localizer.WarningSeverity);
        row.Add(_localizer.ReportTab_GridColumn_Project);
        row.Add(_localizer.ReportTab_GridColumn_File);
        row.Add(_localizer.Path);

        // The header gets one column per comment of the warning with the most comments. For
        // example, counts of 1, 4 and 2 give "Comment 1" to "Comment 4", and an empty dictionary
        // gives none.
        int maxComments = comments.Count > 0 ? comments.Max(w => w.Value.Count) : 0;
        for (int i = 1; i <= maxComments; i++)
            row.Add($"{_localizer.Comment} {i}");

        return row;
    }

    protected List<string> GetDataRow(IReportStateContainer reportStateContainer, AtlasWarning warning, GridCategoryType category, bool sast, CommentsDictionary comments)
    {
        var row = new List<string>();

        row.Add(warning.DefaultOrder.ToString());
        row.Add(_localizer.GetLocalizedWarningCategoryType(category));
        if (sast)
            row.Add(warning.GetSASTValueByFilterCategory(category));
        row.Add(warning.Code);
        // Line breaks and tabs become spaces so that one message stays in one cell on one line.
        // "\r\n" is replaced first, so it becomes a single space, not two.
        row.Add(warning.Message.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace("\t", " "));
        row.Add(_localizer.GetLocalizedWarningStatusType(warning.Status));
        row.Add(_localizer.GetLocalizedWarningSeverityType(warning.Severity));
        row.Add(string.Join(",", warning.Projects));
        // Several positions are joined with commas, each as file name:line.
        row.Add(string.Join(",", warning.Positions.Select(p => $"{p.GetFileName()}:{p.LineNumber}")));
        // This column has the same positions, with paths normalized against the current source
        // tree root and base path.
        row.Add(string.Join(",", warning.Positions.Select(p => $"{p.GetNormalizedFilePath(reportStateContainer.GetCurrentSourceTreeRoot(), reportStateContainer.GetCurrentBasePath(), true, reportStateContainer.IsPVSMapLoaded)}:{p.LineNumber}")));

        // A warning with no DbId, or with no entry in comments (or a null dictionary), gets no
        // comment cells, so its row is shorter than the header.
        if (warning.DbId != null && comments?.TryGetValue(warning.DbId, out var warningComments) == true)
        {
            // Newest comments come first, so "Comment 1" is the most recent one.
            var orderedComments = warningComments.OrderByDescending(c => c.Date);
            foreach (var comment in orderedComments)
                row.Add(comment.Comment.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' '));
        }
        return row;
    }
    
}
