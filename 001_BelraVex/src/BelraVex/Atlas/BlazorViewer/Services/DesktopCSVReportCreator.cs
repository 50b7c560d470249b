/*
 * Writes a list of warnings to a tab-separated text file for the desktop build. It writes one
 * header row, then one row per warning, in the order of the list. The base class's GetHeaderRow
 * and GetDataRow build the rows from the same sast flag and comments, so the columns line up.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using System.Text;

namespace BelraVex.Atlas.BlazorViewer.Services;

/// <summary>
/// Класс, реализующий функционал создания отчета в формате CSV.
/// </summary>
public class DesktopCSVReportCreator(
    PVSMapManager evbenorMapManager,
    AtlasLocalizationProvider localizer) : CSVReportCreatorBase(localizer, evbenorMapManager)
{
    /// <inheritdoc />
    protected override async Task SaveInternal(
        IReportStateContainer reportStateContainer,
        List<AtlasWarning> warnings,
        CommentsDictionary comments,
        string filePath,
        AtlasUILibrary.Types.GridCategoryType category,
        bool sast,
        AtlasUILibrary.Classes.LoadingCircleParameters loadingParameters,
        CancellationToken token)
    {
        // FileMode.Create replaces any existing file, and UTF8Encoding(true) writes a byte order
        // mark first. The writer is disposed only after the awaited work has finished.
        using (var writer = new StreamWriter(filePath, new UTF8Encoding(true), new FileStreamOptions
            { Mode = FileMode.Create, Access = FileAccess.Write }))
        {
            await Task.Run(async () =>
            {
                var headerRow = GetHeaderRow(sast, comments);
                await writer.WriteLineAsync(string.Join("\t", headerRow).AsMemory(), token);

                // An empty list still gives a file that holds only the header row. A cancelled
                // token makes the next WriteLineAsync throw, which stops the write there.
                foreach (var warning in warnings)
                {
                    var dataRow = GetDataRow(reportStateContainer, warning, category, sast, comments);
                    await writer.WriteLineAsync(string.Join("\t", dataRow).AsMemory(), token);
                }
            });
        }
    }
}
