/*
 * Contract for opening a URL with a given title.
 */
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

public interface IWindowsManager
{
    Task OpenUrl(string url, string title);
}
