/*
 * Contract for operating-system interaction: save-file and folder pickers, opening files and
 * folders, copying to the clipboard and saving bytes to a path. Save filters pair an array of
 * extensions with a title.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

public interface IOSInteractiveProvider
{
    Task<string> SelectSaveFile(List<(string[] extensions, string title)> filters, string defaultPath);

    Task<string> SelectFolder();

    void OpenFile(string filePath);

    void OpenFolder(string folderPath);

    Task<bool> CopyToClipboard(string text);

    Task<bool> Download(string filePath, byte[] bytes);
}
