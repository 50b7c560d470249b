/*
 * Contract that picks a download location, returning a path paired with a persistent path.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Services
{
    public interface IFileDownloadPathProvider
    {
        string FilesRootPath { get; }

        Task<(string path, string persistentPath)> GetDownloadPath(string defaultPath, string extension);
    }
}
