using Microsoft.JSInterop;

namespace BelraVex.Atlas.AtlasUILibrary.Services.JS;

/// <summary>
/// A provider for JavaScript calling which used in utilities.js file.
/// </summary>
/// <param name="jSRuntime">
/// An instance of IJSRuntime interface for calling the JavaScript functions of the current platform.
/// </param>
/// <seealso cref="JsProvider"/>
public class JsUtilitiesProvider(IJSRuntime jSRuntime) : JsProvider(jSRuntime)
{
    public async Task SetFocus(string id, bool select = false)
    {
        await ExecuteVoid("utilities.setFocusById", id, select);
    }

    public async Task ScrollToTop(string className)
    {
        await ExecuteVoid("utilities.scrollToTop", className);
    }

    public async Task<bool> IsSystemDarkMode()
    {
        return await Execute<bool>("utilities.isSystemDarkMode");
    }

    public async Task ScrollToBottom(string className)
    {
        await ExecuteVoid("utilities.scrollToBottom", className);
    }

    public async Task<bool> CopyText(string text)
    {
        return await Execute<bool>("utilities.copyText", text);
    }

    public async Task<bool> Download(string filename, byte[] content)
    {
        using var stream = new MemoryStream(content);
        using var streamRef = new DotNetStreamReference(stream);
        return await ExecuteVoid("utilities.downloadFileFromStream", filename, streamRef);
    }
}
