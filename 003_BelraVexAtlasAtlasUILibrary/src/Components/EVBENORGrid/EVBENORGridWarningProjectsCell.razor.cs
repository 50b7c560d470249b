/*
 * Renders the project list of one warning as a cell. With two or more projects it shows the first
 * one next to a small icon inside a clickable header. Each click on that header flips the private
 * open flag, and while the flag is set the remaining projects are listed below the header. With
 * one project it shows just that name, and with none it renders an empty text element.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes;

namespace BelraVex.Atlas.AtlasUILibrary.Components.EVBENORGrid;
public class EVBENORGridWarningProjectsCell : SmartRenderSetParameters
{
    /// <summary>
    /// Starts false, so the extra projects stay hidden until the first click. The flag lasts as
    /// long as this component instance.
    /// </summary>
    bool open;

    [Parameter, EditorRequired]
    public AtlasWarning Warning { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A list with exactly one project, or an empty list, takes the plain path at the end of
        // the method instead.
        if (Warning.Projects.Count > 1)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "projects-area");
            // Suppressing the default action and propagation keeps clicks inside this area,
            // including the toggle, from reaching enclosing elements.
            builder.AddEventPreventDefaultAttribute(2, "onclick", true);
            builder.AddEventStopPropagationAttribute(3, "onclick", true);

            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickOpen));
            builder.AddComponentParameter(6, "Class", "cursor-pointer");
            builder.AddComponentParameter(7, "Typo", Typo.body2);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<MudStack>(9);
                headerBuilder.AddComponentParameter(10, "AlignItems", AlignItems.Center);
                headerBuilder.AddComponentParameter(11, "Spacing", 1);
                headerBuilder.AddComponentParameter(12, "Row", true);
                headerBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(stackBuilder =>
                {
                    stackBuilder.OpenComponent<MudText>(14);
                    stackBuilder.AddComponentParameter(15, "Typo", Typo.body2);
                    stackBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(textBuilder =>
                        textBuilder.AddContent(17, Warning.Projects.First())));
                    stackBuilder.CloseComponent();

                    stackBuilder.AddMarkupContent(18, "\r\n                ");

                    stackBuilder.OpenComponent<MudIcon>(19);
                    stackBuilder.AddComponentParameter(20, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 10l5 5 5-5z\"/>");
                    stackBuilder.AddComponentParameter(21, "Size", Size.Small);
                    stackBuilder.CloseComponent();
                }));
                headerBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            if (open)
            {
                // Starts at 1 because the first project is already shown in the header. With three
                // projects, this loop adds the second and third.
                for (int index = 1; index < Warning.Projects.Count; index++)
                {
                    // Declared inside the loop, so each lambda renders its own project rather than
                    // a later loop value.
                    string project = Warning.Projects[index];
                    builder.OpenComponent<MudText>(22);
                    builder.AddComponentParameter(23, "Typo", Typo.body2);
                    builder.AddAttribute(24, "ChildContent", (RenderFragment)(projectBuilder =>
                        projectBuilder.AddContent(25, project)));
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
            return;
        }

        builder.OpenComponent<MudText>(26);
        builder.AddComponentParameter(27, "Typo", Typo.body2);
        // FirstOrDefault yields null for an empty list, so the text element then has no content.
        builder.AddAttribute(28, "ChildContent", (RenderFragment)(textBuilder =>
            textBuilder.AddContent(29, Warning.Projects.FirstOrDefault())));
        builder.CloseComponent();
    }

    private void OnClickOpen()
    {
        // Because the flag is toggled, a second click on the header collapses the list again.
        open = !open;
    }
}
