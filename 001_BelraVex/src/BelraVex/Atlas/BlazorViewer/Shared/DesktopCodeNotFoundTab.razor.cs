/*
 * Renders a padded stack with one line of text: a two-part localized message with the tab's
 * description in bold between the parts. The tab comes from the base class, and the localized
 * strings come from the injected localizer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.BlazorViewer.Shared
{
    public class DesktopCodeNotFoundTab : CodeNotFoundTabBase
    {
        [Inject]
        private AtlasLocalizationProvider localizer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Class", "pa-2");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(stackContent =>
            {
                stackContent.OpenComponent<MudText>(3);
                stackContent.AddAttribute(4, "ChildContent", (RenderFragment)(textContent =>
                {
                    textContent.AddContent(5, localizer.ReportTab_Grid_Dialog_OpenFile_IncorrectSourceTreeRoot_p1);
                    textContent.OpenElement(6, "b");
                    // With a null Tab this adds null content, so the bold element renders empty
                    // and the message still appears.
                    textContent.AddContent(7, Tab?.Description);
                    textContent.CloseElement();
                    // This space separates the bold description from the second message part.
                    textContent.AddContent(8, " ");
                    textContent.AddContent(9, localizer.ReportTab_Grid_Dialog_OpenFile_IncorrectSourceTreeRoot_p2);
                }));
                stackContent.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
