using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using System.IO;

namespace BelraVex.Atlas.BlazorViewer.Services;

/// <summary>
/// Класс, предоставляющий функционал определения путей сохранения файлов на локальном ПК для версии приложения с ПК.
/// </summary>
public class DesktopFileDownloadPathProvider(IOSInteractiveProvider osInteractiveProvider) 
    : IFileDownloadPathProvider
{
    /// <inheritdoc />
    public string FilesRootPath => string.Empty;

    /// <inheritdoc />
    public async Task<(string, string)> GetDownloadPath(string defaultPath, string extension)
    {
        var filePath = await osInteractiveProvider.SelectSaveFile(new()
        {
            (new[]
            {
                extension
            }, extension.ToUpper() + " files")
        }, defaultPath);

        return (filePath, Path.GetFileName(filePath));
    }
}
