using BelraVex.Atlas.AtlasUILibrary.Services.JS;

using Microsoft.JSInterop;

namespace BelraVex.Atlas.AtlasUILibrary.Services.JS;

/// <summary>
/// A provider for JavaScript for adding listeners of keydown event.
/// </summary>
/// <param name="runtime">
/// An instance of IJSRuntime interface for calling the JavaScript functions of the current platform.
/// </param>
/// <seealso cref="JsProvider"/>
public class JsKeydownListeningProvider(IJSRuntime runtime) : JsProvider(runtime)
{
    public async Task AddKeydownListener<T>(
        string targetClass,
        string preventClass,
        DotNetObjectReference<T> callbackDotNetObject,
        string callbackMethod,
        int[] keyCodes,
        int[] ctrlKeyCodes,
        int[] altKeyCodes,
        int[] ctrlShiftKeyCodes
    ) where T : class
    {
        await ExecuteVoid(
            "keydown_listening.addListener",
            targetClass,
            preventClass,
            callbackDotNetObject,
            callbackMethod,
            keyCodes,
            ctrlKeyCodes,
            altKeyCodes,
            ctrlShiftKeyCodes
        );
    }

    public async Task RemoveKeydownListener(string targetClass)
    {
        await ExecuteVoid("keydown_listening.removeListener", targetClass);
    }
}
