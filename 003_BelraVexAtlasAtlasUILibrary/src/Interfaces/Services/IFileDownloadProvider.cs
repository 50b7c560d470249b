/*
 * Contract that hands a temporary file to the user under the given file name.
 */
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

public interface IFileDownloadProvider 
{
    Task Process(string tempFileName, string userFileName);
}
