using Microsoft.AspNetCore.Components;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace BelraVex.Atlas.BlazorViewer.Layout.General;

public class App : ComponentBase
{
    /// <inheritdoc />
    protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<!DOCTYPE html>\r\n");
        __builder.OpenElement(1, "html");
        __builder.AddAttribute(2, "lang", "en");

        __builder.OpenElement(3, "head");
        __builder.AddMarkupContent(4, "<meta charset=\"utf-8\">\r\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\r\n\r\n    <base href=\"/\">\r\n    ");
        __builder.OpenElement(5, "title");
        __builder.AddContent(6, AppVersion.AssemblyTitle);
        __builder.AddContent(7, " ");
        __builder.AddContent(8, AppVersion.AssemblyInformationalVersion);
        __builder.CloseElement();
        __builder.AddMarkupContent(9, "\r\n\r\n    ");
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.ImportMap>(10);
        __builder.CloseComponent();
        __builder.AddMarkupContent(11, "\r\n\r\n    ");
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Web.HeadOutlet>(12);
        global::Microsoft.AspNetCore.Components.IComponentRenderMode __component_renderMode_1 = new global::Microsoft.AspNetCore.Components.Web.InteractiveServerRenderMode(false);
        __builder.AddComponentRenderMode(__component_renderMode_1);
        __builder.CloseComponent();
        __builder.AddMarkupContent(13, "\r\n\r\n    <!-- Fonts -->\r\n    <link rel=\"stylesheet\" href=\"_content/AtlasUILibrary/css/local-fonts.css\">\r\n    <link href=\"_content/MudBlazor/MudBlazor.min.css\" rel=\"stylesheet\">\r\n\r\n    <!-- CSS -->\r\n    <link rel=\"stylesheet\" href=\"css/app.css\">\r\n    <link rel=\"stylesheet\" href=\"_content/AtlasUILibrary/css/atlas-sheets.css\">\r\n    <link rel=\"stylesheet\" href=\"_content/AtlasUILibrary/css/docs-internal.css\">");
        __builder.CloseElement();
        __builder.AddMarkupContent(14, "\r\n\r\n");

        __builder.OpenElement(15, "body");
        __builder.OpenComponent<BelraVex.Atlas.BlazorViewer.Layout.General.Routes>(16);
        global::Microsoft.AspNetCore.Components.IComponentRenderMode __component_renderMode_2 = new global::Microsoft.AspNetCore.Components.Web.InteractiveServerRenderMode(false);
        __builder.AddComponentRenderMode(__component_renderMode_2);
        __builder.CloseComponent();
        __builder.AddMarkupContent(17, "\r\n    ");
        __builder.AddMarkupContent(18, "<div id=\"components-reconnect-modal\" class=\"my-reconnect-modal components-reconnect-hide\"><div class=\"components-reconnect-overlay components-reconnect-visible\"><div class=\"components-reconnect-dialog\"><div class=\"components-rejoining-animation\" style=\"display: block;\"><div></div>\r\n                    <div></div></div>\r\n                <div><p>There seems to be a temporary problem with the application... <a href=\"#\" onclick=\"before_unload.forceRefresh(); return false;\">Force refresh</a>.</p></div></div></div></div>\r\n\r\n    <!-- MonacoBlazor -->\r\n    <script src=\"_content/BlazorMonaco/jsInterop.js\"></script>\r\n    <script src=\"_content/BlazorMonaco/lib/monaco-editor/min/vs/loader.js\"></script>\r\n    <script src=\"_content/BlazorMonaco/lib/monaco-editor/min/vs/editor/editor.main.js\"></script>\r\n\r\n    <!-- UI JS -->\r\n    <script src=\"js/viewer-scripts.js\"></script>\r\n    <script src=\"_content/AtlasUILibrary/js/atlas-scripts.js\"></script>\r\n    <script src=\"_content/AtlasUILibrary/js/keydown-listener.js\"></script>\r\n\r\n    <script src=\"_framework/blazor.web.js\" autostart=\"false\"></script>\r\n    <script>require(['vs/editor/editor.main'], () => Blazor.start());</script>\r\n\r\n    <!-- MudBlazor -->\r\n    <script src=\"_content/MudBlazor/MudBlazor.min.js\"></script>");
        __builder.CloseElement();

        __builder.CloseElement();
    }
}
