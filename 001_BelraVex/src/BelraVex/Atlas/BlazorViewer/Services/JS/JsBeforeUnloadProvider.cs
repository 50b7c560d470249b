/*
 * Wraps the JavaScript before-unload script with three calls through the base JsProvider: one
 * registers a .NET confirmation callback, one removes it, and one requests a forced refresh.
 */
using System.Threading.Tasks;
using BelraVex.Atlas.AtlasUILibrary.Services.JS;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BelraVex.Atlas.BlazorViewer.Services.JS;

public class JsBeforeUnloadProvider : JsProvider
{
  public JsBeforeUnloadProvider(IJSRuntime jsRuntime) : base(jsRuntime)
  {
  }

  /// <summary>
  /// The script receives the object reference and the name of the .NET method it should call for
  /// confirmation.
  /// </summary>
  public async Task AddListener<T>(DotNetObjectReference<T> dotNetObject, string confirmMethod) where T : class
  {
    await ExecuteVoid("before_unload.addListener", dotNetObject, confirmMethod);
  }

  public async Task ForceRefresh()
  {
    await ExecuteVoid("before_unload.forceRefresh");
  }
  
  public async Task RemoveListener()
  {
    await ExecuteVoid("before_unload.removeListener");
  }
}
