/*
 * Contract for writing warnings for a grid category to a CSV file at filePath, with a sast flag,
 * loading-circle parameters and cancellation; it returns a success flag with any exception.
 */
using BelraVex.Atlas.AtlasUILibrary.Classes;
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;

using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

public interface ICSVReportCreator
{
    Task<(bool result, System.Exception ex)> Create(IReportStateContainer reportStateContainer, IEnumerable<AtlasWarning> warningsRaw, string filePath, Types.GridCategoryType category, bool sast, LoadingCircleParameters loadingParameters, CancellationToken token = default);
}
