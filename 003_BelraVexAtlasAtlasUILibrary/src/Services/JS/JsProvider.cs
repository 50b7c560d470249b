using Microsoft.JSInterop;

namespace BelraVex.Atlas.AtlasUILibrary.Services.JS;

/// <summary>
/// An abstract base class for all of the classes providing partial implementation of IJSRuntime interface.
/// </summary>
/// <param name="jSRuntime">
/// An instance of IJSRuntime interface for calling the JavaScript functions of the current platform.
/// </param>
/// <remarks>
/// The JsProvider classes are a wrapper for IJSRuntime interface which isn't easy to use and provide
/// a fragmentary implementation of the required behaviour.
/// </remarks>
/// <seealso cref="JsUtilitiesProvider"/>
/// <seealso cref="JsPVSComponentProvider"/>
public abstract class JsProvider(IJSRuntime jSRuntime)
{
    /// <summary>
    /// An instance of <see cref="IJSRuntime"/> which represents a basic implementation of
    /// JavaScript interoperability.
    /// </summary>
    protected readonly IJSRuntime _jsRuntime = jSRuntime;

    /// <summary>
    /// Calls the specified JavaScript function without return an arbitrary value.
    /// </summary>
    /// <param name="identifier">
    /// An identifier for the function to invoke. For example, consider a
    /// JavaScript function that is declared on the global object like <c>attachDropdown(dropdown, element)</c>;
    /// the identifier would be <c>attachDropdown</c>
    /// </param>
    /// <param name="args">
    /// JSON-serializable arguments.
    /// </param>
    /// <returns><b>true</b> if JS-call was correct, otherwise - <b>false</b>.</returns>
    protected async Task<bool> ExecuteVoid(string identifier, params object[] args)
    {
        try
        {
            await _jsRuntime.InvokeVoidAsync(identifier, args);
            return true;
        }
        catch (Exception e)
        {
            HandleException(e);
            return false;
        }
    }

    /// <summary>
    /// Calls the specified JavaScript function.
    /// </summary>
    /// <param name="identifier">
    /// An identifier for the function to invoke. For example, consider a
    /// JavaScript function that is declared on the global object like <c>attachDropdown(dropdown, element)</c>;
    /// the identifier would be <c>attachDropdown</c>
    /// </param>
    /// <param name="args">
    /// JSON-serializable arguments.
    /// </param>
    /// <returns>An instance of <typeparamref name="T"/> obtained by JSON-deserializing the return value.</returns>
    protected async Task<T> Execute<T>(string identifier, params object[] args)
    {
        try
        {
            return await _jsRuntime.InvokeAsync<T>(identifier, args);
        }
        catch (Exception e)
        {
            HandleException(e);
            return default!;
        }
    }

    /// <summary>
    /// Logs exceptions, except the ones expected from JS-interop calls.
    /// </summary>
    /// <param name="ex">Instance of <see cref="Exception"/>(caught).</param>
    /// <remarks>Required for catch exception of JS-interops correctly.</remarks>
    protected static void HandleException(Exception ex)
    {
        if (UIUtils.ExpectedJsExceptionType(ex))
            return;
        Console.WriteLine(ex.ToString());
    }
}
