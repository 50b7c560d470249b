/*
 * Builds an HTML report of analyzer warnings and writes it to the file at savePath. Create first
 * fetches warning comments. It then reads a window of source lines around each warning through
 * ReadWarningsCodeFragment and caches them in the shared warningsLines dictionary. Next it renders
 * a title component with Blazor's HtmlRenderer and groups the warnings either by SAST values or by
 * warning code. Finally it streams the title, the contents table and one section per group into
 * the file. Create returns false and deletes the partial file if it is cancelled while writing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Components;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text.Encodings.Web;
using System.Threading;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasUILibrary.Services
{
    public class MarkupReportCreator
    {
        private readonly PVSMapManager _pvsMapManager;
        private readonly IServiceProvider _serviceProvider;
        private readonly IUserContainer _userContainer;
        private readonly AtlasLocalizationProvider _localizer;

        public MarkupReportCreator(
            IServiceProvider serviceProvider, PVSMapManager pvsMapManager,
            IUserContainer userContainer, AtlasLocalizationProvider localizer)
        {
            _localizer = localizer;
            _pvsMapManager = pvsMapManager;
            _userContainer = userContainer;
            _serviceProvider = serviceProvider;
        }

        private const string _warningPageStartTag = """
<div class="page warnings-page">
    <div class="content">
""";

        private const string _warningPageEndTag = """
    </div>
</div>
""";

        /// <summary>
        /// Per-warning code fragments, keyed by warning: the zero-based index of the fragment's
        /// first source line, plus its lines. Create fills this and passes it to
        /// WarningsReportTable for every table.
        /// </summary>
        private readonly Dictionary<AtlasWarning, (int firstLineNumber, List<CodeReportLine> lines)> warningsLines = [];

        /// <summary>
        /// Each fragment aims for 5 lines above and 5 below the warning line, so 11 lines in all
        /// when the file is long enough.
        /// </summary>
        private const int _codeFragmentLinesAbove = 5;
        private const int _codeFragmentLinesBelow = 5;

        public async Task<bool> Create(IWorkspaceContainer workspaceContainer, IReportStateContainer reportStateContainer,
            string savePath, List<AtlasWarning> warnings, GridCategoryType category, LoadingCircleParameters? loadingParameters = null, CancellationToken token = default)
        {
            // Cleared first so fragments from an earlier report on this instance never reach the
            // new one.
            warningsLines.Clear();
            await using var htmlRenderer = new Microsoft.AspNetCore.Components.Web.HtmlRenderer(_serviceProvider, _serviceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>());

            var (comments, exception) = await _pvsMapManager.GetWarningComments(reportStateContainer, warnings, _localizer.StatisticsTab_Save_HtmlReport_Tooltip, token);
            // If the comment lookup fails, no file is created and the report counts as failed.
            if (exception is not null)
            {
                return false;
            }

            try
            {
                {
                    // Reflection warnings and warnings without positions are skipped, because
                    // fragment reading relies on the first position's line.
                    var warningsByFile = warnings.Where(w => !w.Reflection && w.Positions.Count > 0).GroupBy(w => w.FilePath);

                    foreach (var fileWarnings in warningsByFile)
                    {
                        // Yielding once per file lets the caller stay responsive and see
                        // cancellation between file reads.
                        await Task.Yield();

                        token.ThrowIfCancellationRequested();

                        // Maps the warning's stored path onto the current source tree root and
                        // base path, so the lines are read from the local copy.
                        var filePath = AtlasUtils.NormalizePath(AtlasUtils.ApplySourceTreeRootToPath(
                            fileWarnings.Key, reportStateContainer.GetCurrentSourceTreeRoot(), false,
                            reportStateContainer.GetCurrentBasePath(), reportStateContainer.IsPVSMapLoaded));

                        foreach (var entry in (await ReadWarningsCodeFragment(workspaceContainer, reportStateContainer,
                            filePath, fileWarnings, token)))
                        {
                            // TryAdd keeps the first fragment if the same warning object is
                            // produced twice.
                            warningsLines.TryAdd(entry.Key, entry.Value);
                        }
                    }
                }

                var parametersForTitle = new Dictionary<string, object?>
                {
                    { nameof(WarningsReportTitle.Warnings), warnings },
                    { nameof(WarningsReportTitle.Category), category },
                    { nameof(WarningsReportTitle.ReportStateContainer), reportStateContainer },
                };

                // Component rendering has to run on the renderer's dispatcher, so the title is
                // rendered inside InvokeAsync.
                var reportTitle = await htmlRenderer.Dispatcher.InvokeAsync(async () =>
                {
                    var renderOutput = await htmlRenderer.RenderComponentAsync<WarningsReportTitle>(ParameterView.FromDictionary(parametersForTitle));
                    return renderOutput.ToHtmlString();
                });

                // Creates the target folder if it is missing; File.Create replaces any existing
                // report at that path.
                Directory.CreateDirectory(Path.GetDirectoryName(savePath)!);
                using FileStream fileStream = File.Create(savePath, 81920);
                using StreamWriter stream = new StreamWriter(fileStream, bufferSize: 81920);

                Dictionary<string, List<AtlasWarning>> warningsByGroup = [];
                foreach (var warning in warnings)
                {
                    // When the category maps to an analyzer type and the warning has SAST values
                    // for it, the warning goes under every one of those values. For example,
                    // values "A" and "B" list it in both groups. Otherwise it is grouped by its
                    // code.
                    if (UIConsts.AnalyzerTypeByFilterCategories.TryGetValue(category, out var warningAnalyzerType)
                        && warning.SASTValues.TryGetValue(warningAnalyzerType, out var sastValues))
                    {
                        foreach (var sastValue in sastValues)
                        {
                            if (!warningsByGroup.TryAdd(sastValue, [warning]))
                            {
                                warningsByGroup[sastValue].Add(warning);
                            }
                        }

                       // Skips the code-based grouping for warnings already placed by SAST value.
                       continue;
                    }

                    var key = warning.Code;
                    if (!warningsByGroup.TryAdd(key, [warning]))
                    {
                        warningsByGroup[key].Add(warning);
                    }
                }

                var contentsHtml = WarningsReportContents.GetContentsTable(warningsByGroup, _localizer);
                await stream.WriteAsync(reportTitle);
                await stream.WriteAsync(contentsHtml);
                await stream.WriteAsync(_warningPageStartTag);

                var i = 0;
                // Groups are written in key order, and within a group tables are written in
                // file-path order, matching the anchors the contents table links to.
                foreach (var group in warningsByGroup.OrderBy(w => w.Key))
                {
                    // The group div and its anchor title open before the group's first table and
                    // close right after it. Only that first table sits inside the div; later
                    // tables in the group follow it directly.
                    var groupHeaderWritten = false;
                    foreach (var diagnostic in group.Value.OrderBy(w => w.FilePath))
                    {
                        if (!groupHeaderWritten)
                        {
                            await stream.WriteAsync($"""<div class="diagnostic-group">""");
                            await stream.WriteAsync($"""<a name="{group.Key}"><h3 class="diagnostic-group-title">{_localizer.StatisticsTab_WReport_Warnings} {group.Key}</h3></a>""");
                        }

                        await stream.WriteAsync(WarningsReportTable.GetTableHtml(diagnostic, category, warningsLines, _userContainer, reportStateContainer, comments!, _localizer));
                        
                        if (!groupHeaderWritten)
                        {
                            await stream.WriteAsync("""</div>""");
                            groupHeaderWritten = true;
                        }
                    }

                    // Every 1000th group, starting with the first (i = 0, 1000, 2000...), flushes
                    // buffered output, yields, and checks for cancellation.
                    if (i % 1000 == 0)
                    {
                        await stream.FlushAsync(token);
                        await Task.Yield();
                        token.ThrowIfCancellationRequested();
                    }

                    i++;
                }

                await stream.WriteAsync(_warningPageEndTag);
                // Once all content is written, cancelling is no longer offered; the using
                // declarations flush and close the file when the method returns.
                loadingParameters?.DisableCancelButton();
            }
            catch (OperationCanceledException)
            {
                // A cancelled report leaves no partial file behind.
                UIUtils.DeleteFileIfExists(savePath);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a fragment for each warning of one file whose line was read. It returns an empty
        /// map when there are no warnings, the path is empty, the read fails or returns no lines,
        /// or any exception occurs.
        /// </summary>
        private async Task<Dictionary<AtlasWarning, (int firstLineNumber, List<CodeReportLine> lines)>> ReadWarningsCodeFragment(
            IWorkspaceContainer workspaceContainer, IReportStateContainer reportStateContainer,
            string filePath, IEnumerable<AtlasWarning> warningsFromOneSourceFile, CancellationToken token
        )
        {
            if (!warningsFromOneSourceFile.Any() || string.IsNullOrEmpty(filePath))
            {
                return new Dictionary<AtlasWarning, (int firstLineNumber, List<CodeReportLine> lines)>();
            }

            try
            {
                // Only lines up to the furthest warning's first line plus the lines below are
                // requested, so the rest of the file need not be read.
                var maxLine = warningsFromOneSourceFile.Max(w => w.Positions.First().LineNumber) + _codeFragmentLinesBelow;
                var (allLines, exception) = await _pvsMapManager.GetFileLines(
                    workspaceContainer, reportStateContainer, filePath, maxLine, token
                );

                if (exception != null || allLines == null || allLines.Count == 0)
                {
                    return [];
                }

                var lastLineIndex = allLines.Count - 1;
                var fragments = new Dictionary<AtlasWarning, (int firstLineNumber, List<CodeReportLine> lines)>();

                foreach (var warning in warningsFromOneSourceFile)
                {
                    // LineNumber is one-based, so subtracting 1 gives the list index.
                    var targetLineIndex = warning.Positions.First().LineNumber - 1;

                    // A warning pointing past the lines that were read gets no fragment, and its
                    // table is built without one.
                    if (targetLineIndex > lastLineIndex)
                    {
                        continue;
                    }

                    // Near the top, the window is clipped at index 0. For target index 2: start is
                    // max(0, -3) = 0 and end is 7.
                    var startLineIndex = Math.Max(0, targetLineIndex - _codeFragmentLinesAbove);
                    var endLineIndex = targetLineIndex + _codeFragmentLinesBelow;

                    // Near the end, the window shifts upward to keep its size. With last index 20
                    // and target 18: end 23 is over by 3, so start 13 becomes 10 and end becomes
                    // 20.
                    if (endLineIndex > lastLineIndex)
                    {
                        var diff = endLineIndex - lastLineIndex;
                        startLineIndex = Math.Max(0, startLineIndex - diff);
                        endLineIndex = lastLineIndex;
                    }

                    // The window is copied into a new list, so the whitespace removal below works
                    // on this fragment only.
                    var fragment = allLines.Slice(startLineIndex, endLineIndex + 1 - startLineIndex).ToList();
                    UIUtils.RemoveLeadingSpaces(fragment);

                    var codeReportLines = new List<CodeReportLine>();

                    for (var j = startLineIndex; j <= endLineIndex; j++)
                    {
                        // Marks only the warning's own line as the highlighted one.
                        codeReportLines.Add(new CodeReportLine(fragment[j - startLineIndex], targetLineIndex == j));
                    }

                    // The stored value is the zero-based start index, not a one-based line number.
                    fragments.Add(warning, (startLineIndex, codeReportLines));
                }

                return fragments;
            }
            catch (Exception)
            {
                // Any failure while reading or slicing drops all fragments for this file instead
                // of failing the report.
                return new Dictionary<AtlasWarning, (int firstLineNumber, List<CodeReportLine> lines)>();
            }
        }
    }
}
