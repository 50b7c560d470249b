using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

namespace BelraVex.Atlas.BlazorViewer.Services;

/// <summary>
/// Заглушка провайдера скачивания файлов для версии с ПК.
/// </summary>
public class DesktopFileDownloadProvider : IFileDownloadProvider
{
    /// <inheritdoc />
    public Task Process(string tempFileName, string userFileName)
    {
        return Task.CompletedTask;
    }
}
