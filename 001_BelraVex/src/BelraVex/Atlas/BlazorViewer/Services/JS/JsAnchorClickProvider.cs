/*
 * Wraps the JavaScript anchor click handler. AddListener registers a .NET callback with the
 * script, and RemoveListener unregisters it, both through the base JsProvider.
 */
using System.Threading.Tasks;
using BelraVex.Atlas.AtlasUILibrary.Services.JS;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BelraVex.Atlas.BlazorViewer.Services.JS;

public class JsAnchorClickProvider : JsProvider
{
  public JsAnchorClickProvider(IJSRuntime jsRuntime) : base(jsRuntime)
  {
  }

  /// <summary>
  /// The DotNetObjectReference and method name let the script invoke that .NET method on the
  /// referenced object.
  /// </summary>
  public async Task AddListener<T>(DotNetObjectReference<T> dotNetObject, string handlerMethod) where T : class
  {
    await ExecuteVoid("anchor_click_handler.addListener", dotNetObject, handlerMethod);
  }
  
  public async Task RemoveListener()
  {
    await ExecuteVoid("anchor_click_handler.removeListener");
  }
}
