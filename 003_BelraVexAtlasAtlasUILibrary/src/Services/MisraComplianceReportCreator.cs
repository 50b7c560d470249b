namespace BelraVex.Atlas.AtlasUILibrary.Services;
// TEMP skeleton
public class MisraComplianceReportCreator
{
    public Task<bool> Create(List<BelraVex.Atlas.AtlasCoreLibrary.Classes.AtlasWarning> warnings, BelraVex.Atlas.AtlasUILibrary.Types.GridCategoryType category, string savePath, Microsoft.AspNetCore.Components.Forms.IBrowserFile? grpFile, CancellationToken token = default) => throw new NotImplementedException();
}
