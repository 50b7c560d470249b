/*
 * Builds the root HTML page of the Blazor viewer in code, without markup, emitting the document
 * head, the body and the scripts in a fixed order. The title is the assembly title and
 * informational version joined by a space. The head outlet and the routed content both run in
 * interactive server mode with prerendering turned off. The Blazor script is told not to start by
 * itself, so the Monaco editor is loaded before Blazor starts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace BelraVex.Atlas.BlazorViewer.Layout.General;

public class App : ComponentBase
{
    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are constant and rise through the method; the renderer diffs by them,
        // so they must stay unique within this builder when lines are added.
        builder.AddMarkupContent(0, "<!DOCTYPE html>\r\n");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "en");

        builder.OpenElement(3, "head");
        builder.AddMarkupContent(4, "<meta charset=\"utf-8\">\r\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\r\n\r\n    <base href=\"/\">\r\n    ");
        builder.OpenElement(5, "title");
        builder.AddContent(6, AppVersion.AssemblyTitle);
        builder.AddContent(7, " ");
        builder.AddContent(8, AppVersion.AssemblyInformationalVersion);
        builder.CloseElement();
        builder.AddMarkupContent(9, "\r\n\r\n    ");
        // Emits the import map before the outlet and the stylesheets, so module imports can be
        // resolved by the time later scripts load.
        builder.OpenComponent<ImportMap>(10);
        builder.CloseComponent();
        builder.AddMarkupContent(11, "\r\n\r\n    ");
        builder.OpenComponent<HeadOutlet>(12);
        // Passing false turns prerendering off, so head content is only produced once the
        // interactive server connection exists.
        builder.AddComponentRenderMode(new InteractiveServerRenderMode(false));
        builder.CloseComponent();
        builder.AddMarkupContent(13, "\r\n\r\n    <!-- Fonts -->\r\n    <link rel=\"stylesheet\" href=\"_content/AtlasUILibrary/css/local-fonts.css\">\r\n    <link href=\"_content/MudBlazor/MudBlazor.min.css\" rel=\"stylesheet\">\r\n\r\n    <!-- CSS -->\r\n    <link rel=\"stylesheet\" href=\"css/app.css\">\r\n    <link rel=\"stylesheet\" href=\"_content/AtlasUILibrary/css/atlas-sheets.css\">\r\n    <link rel=\"stylesheet\" href=\"_content/AtlasUILibrary/css/docs-internal.css\">");
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n\r\n");

        builder.OpenElement(15, "body");
        builder.OpenComponent<Routes>(16);
        // Uses the same non-prerendered server mode as the head outlet, so page content and head
        // updates share the interactive mode.
        builder.AddComponentRenderMode(new InteractiveServerRenderMode(false));
        builder.CloseComponent();
        builder.AddMarkupContent(17, "\r\n    ");
        // The element id components-reconnect-modal is the one the Blazor script looks up for its
        // reconnect UI. Blazor starts only in the require callback after vs/editor/editor.main has
        // loaded, which keeps Monaco available to components as soon as they render.
        builder.AddMarkupContent(18, "<div id=\"components-reconnect-modal\" class=\"my-reconnect-modal components-reconnect-hide\"><div class=\"components-reconnect-overlay components-reconnect-visible\"><div class=\"components-reconnect-dialog\"><div class=\"components-rejoining-animation\" style=\"display: block;\"><div></div>\r\n                    <div></div></div>\r\n                <div><p>There seems to be a temporary problem with the application... <a href=\"#\" onclick=\"before_unload.forceRefresh(); return false;\">Force refresh</a>.</p></div></div></div></div>\r\n\r\n    <!-- MonacoBlazor -->\r\n    <script src=\"_content/BlazorMonaco/jsInterop.js\"></script>\r\n    <script src=\"_content/BlazorMonaco/lib/monaco-editor/min/vs/loader.js\"></script>\r\n    <script src=\"_content/BlazorMonaco/lib/monaco-editor/min/vs/editor/editor.main.js\"></script>\r\n\r\n    <!-- UI JS -->\r\n    <script src=\"js/viewer-scripts.js\"></script>\r\n    <script src=\"_content/AtlasUILibrary/js/atlas-scripts.js\"></script>\r\n    <script src=\"_content/AtlasUILibrary/js/keydown-listener.js\"></script>\r\n\r\n    <script src=\"_framework/blazor.web.js\" autostart=\"false\"></script>\r\n    <script>require(['vs/editor/editor.main'], () => Blazor.start());</script>\r\n\r\n    <!-- MudBlazor -->\r\n    <script src=\"_content/MudBlazor/MudBlazor.min.js\"></script>");
        builder.CloseElement();

        builder.CloseElement();
    }
}
