/*
 * Declares a scoped service that receives the report state container through Init and registers
 * listeners asynchronously with a desktop warnings helper.
 */
using System.Threading.Tasks;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.BlazorViewer.Shared;

namespace BelraVex.Atlas.BlazorViewer.Interfaces.Services;

public interface IScopeAppService
{
  void Init(IReportStateContainer reportStateContainer);

  Task AddListeners(DesktopWarningsHelper warningsHelper);
}
