/*
 * Wraps the JavaScript workspace panel resizer, attaching or detaching a resize listener through
 * the base JsProvider.
 */
using System.Threading.Tasks;
using BelraVex.Atlas.AtlasUILibrary;
using BelraVex.Atlas.AtlasUILibrary.Services.JS;
using Microsoft.JSInterop;

namespace BelraVex.Atlas.BlazorViewer.Services.JS;

public class JsWorkspacePanelProvider : JsProvider
{
  public JsWorkspacePanelProvider(IJSRuntime runtime) : base(runtime)
  {
    
  }

  /// <summary>
  /// The element ids, minimum height and maximum percentage coefficient are passed unchanged,
  /// together with the CSS variable name from UIConsts for the panel width.
  /// </summary>
  public async Task AddResizeListener(string resizeAreaId, string resizerId, int minHeight, double maxPercentCoef)
  {
    await ExecuteVoid("workspace_resizer.addResizeListener",
      resizeAreaId,
      resizerId,
      minHeight,
      maxPercentCoef,
      UIConsts.CssVariableWorkspacePanelWidth);
  }

  public async Task RemoveResizeListener()
  {
    await ExecuteVoid("workspace_resizer.removeResizeListener");
  }
}
