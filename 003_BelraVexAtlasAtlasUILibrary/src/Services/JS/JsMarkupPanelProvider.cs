/*
 * Forwards markup-panel resizer commands from .NET to the JavaScript markup_panel_resizer module
 * through the inherited ExecuteVoid, which catches and logs interop failures, so these methods do
 * not throw for a failed call and their tasks carry no success flag.
 */
using Microsoft.JSInterop;

using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Components.Report;

namespace BelraVex.Atlas.AtlasUILibrary.Services.JS;

/// <summary>
/// A provider for call JavaScript-functions controlling markup panel.
/// </summary>
/// <param name="runtime">
/// An instance of IJSRuntime interface for calling the JavaScript functions of the current platform.
/// </param>
/// <seealso cref="JsProvider"/>

public class JsMarkupPanelProvider(IJSRuntime runtime) : JsProvider(runtime)
{
    /// <summary>
    /// The callback is a reference to a ReportTab, which lets the script call methodName back on
    /// that tab; the three generic parameters only pin the tab type.
    /// </summary>
    public async Task AddResizeListener<TWarningsHelper, TCodeNotFoundTab, TDocumentationTab>(
        string resizeAreaId,
        string resizerId,
        int minWidth,
        double maxPercentCoef,
        DotNetObjectReference<ReportTab<TWarningsHelper, TCodeNotFoundTab, TDocumentationTab>> dotnetReference,
        string methodName,
        bool isOpen
    )
        where TWarningsHelper : WarningsHelperBase
        where TCodeNotFoundTab : CodeNotFoundTabBase
        where TDocumentationTab : DocumentationTabBase
    {
        // Arguments are passed by position, so their order must match the JavaScript function; the
        // UIConsts CSS variable constant is inserted before the callback and cannot be chosen by
        // callers.
        await ExecuteVoid(
            "markup_panel_resizer.addResizeListener",
            resizeAreaId,
            resizerId,
            minWidth,
            maxPercentCoef,
            UIConsts.CssVariableMarkupPanelWidth,
            dotnetReference,
            methodName,
            isOpen
        );
    }

    public async Task ToggleMarkupPanel(bool newState)
    {
        await ExecuteVoid("markup_panel_resizer.toggleMarkupPanel", newState);
    }

    public async Task RemoveResizeListener()
    {
        await ExecuteVoid("markup_panel_resizer.removeResizeListener");
    }
}
