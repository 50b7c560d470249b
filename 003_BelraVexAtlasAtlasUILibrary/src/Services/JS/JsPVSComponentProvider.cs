/*
 * Wraps the grid and table-column resizer scripts: each Add call sends element ids or CSS classes
 * plus size limits to JavaScript, each Remove call passes no arguments, and FixColumnsSize asks
 * the script for computed column sizes. Interop failures are caught and logged by the base class
 * instead of being thrown.
 */
using Microsoft.JSInterop;

namespace BelraVex.Atlas.AtlasUILibrary.Services.JS;

/// <summary>
/// A provider for call JavaScript-functions controlling components PVSMarkupEditor and PVSDataGrid.
/// </summary>
/// <param name="runtime">
/// An instance of IJSRuntime interface for calling the JavaScript functions of the current platform.
/// </param>
/// <seealso cref="JsProvider"/>
public class JsPVSComponentProvider(IJSRuntime runtime) : JsProvider(runtime)
{
    public async Task AddResizeListener(
        string resizeAreaId,
        string resizerId,
        int minHeight,
        int initHeight,
        string topBoundId
    )
    {
        await ExecuteVoid(
            "pvsgrid_resizer.addResizeListener",
            resizeAreaId,
            resizerId,
            minHeight,
            initHeight,
            topBoundId
        );
    }

    public async Task RemoveResizeListener()
    {
        await ExecuteVoid("pvsgrid_resizer.removeResizeListener");
    }

    /// <summary>
    /// callbackMethod names the method the script invokes on callbackDotNetObject; T is constrained
    /// to a class because DotNetObjectReference accepts only reference types.
    /// </summary>
    public async Task AddTableColumnResizeListener<T>(
        string tableClass,
        string resizersClass,
        int minWidth,
        DotNetObjectReference<T> callbackDotNetObject,
        string callbackMethod
    ) where T : class
    {
        await ExecuteVoid(
            "table_columns_resizer.addResizeListener",
            tableClass,
            resizersClass,
            minWidth,
            callbackDotNetObject,
            callbackMethod);
    }

    public async Task RemoveTableColumnResizeListener()
    {
        await ExecuteVoid("table_columns_resizer.removeResizeListener");
    }

    public async Task<Dictionary<string, double>> FixColumnsSize(
        string tableClass,
        int minWidth,
        double targetWidth,
        bool percents
    )
    {
        // If the interop call fails, Execute returns default, so the caller receives null instead
        // of a dictionary and has to check for it.
        return await Execute<Dictionary<string, double>>(
            "table_columns.fixColumnsSize",
            tableClass,
            minWidth,
            targetWidth,
            percents
        );
    }
}
