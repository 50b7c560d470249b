/*
 * Renders, in code rather than markup, a MudBlazor dialog that asks whether to save the map before
 * closing. Its three buttons close the dialog with a nullable bool: null for Back, false for No
 * and true for Yes. The message is built from two localized parts, with the highlighted map name
 * placed between them. The result goes back through the cascaded dialog instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.BlazorViewer.Shared;

/// <summary>
/// Диалоговое окно сохранения Atlas-карты.
/// </summary>
public class EVBENORMapSaveDialog : ComponentBase
{
    /// <summary>
    /// Контейнер диалогового окна.
    /// </summary>
    [CascadingParameter]
    public IMudDialogInstance Dialog { get; set; }

    /// <summary>
    /// Supplies every label and message part in the current language.
    /// </summary>
    [Inject]
    private AtlasLocalizationProvider localizer { get; set; }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so that Blazor can match elements between renders.
        // Each nested RenderFragment starts its own numbering at 0.
        builder.OpenComponent<MudDialog>(0);
        // A backdrop click invokes an empty handler, so it produces no result from this component.
        builder.AddComponentParameter(1, "OnBackdropClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
        builder.AddComponentParameter(2, "DialogContent", (RenderFragment)BuildContent);
        builder.AddComponentParameter(3, "DialogActions", (RenderFragment)BuildActions);
        builder.CloseComponent();
    }

    /// <summary>
    /// Содержимое диалогового окна.
    /// </summary>
    private void BuildContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Class", "mt-5");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(stack =>
        {
            stack.OpenComponent<MudText>(0);
            stack.AddComponentParameter(1, "ChildContent", (RenderFragment)BuildMessage);
            stack.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Текст сообщения диалогового окна.
    /// </summary>
    private void BuildMessage(RenderTreeBuilder builder)
    {
        // Produces "part1 <b>map name</b> part2", adding single spaces around the bold name, which
        // carries a CSS class for highlighting.
        builder.AddContent(0, localizer.Dialog_CloseConfirm_Save_Message_p1);
        builder.AddContent(1, " ");
        builder.OpenElement(2, "b");
        builder.AddAttribute(3, "class", "highlighted-text-primary");
        builder.AddContent(4, localizer.EVBENOR_Studio_Map);
        builder.CloseElement();
        builder.AddContent(5, " ");
        builder.AddContent(6, localizer.Dialog_CloseConfirm_Save_Message_p2);
    }

    /// <summary>
    /// Кнопки диалогового окна.
    /// </summary>
    private void BuildActions(RenderTreeBuilder builder)
    {
        // Each button is bound through EventCallback.Factory with this component as the receiver,
        // so Blazor re-renders the component after the click.
        builder.OpenComponent<MudButton>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(button => button.AddContent(0, localizer.Button_Back)));
        builder.CloseComponent();

        // The buttons appear in the order Back, No, Yes, and only Yes is drawn filled in the
        // primary color.
        builder.OpenComponent<MudButton>(3);
        builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Decline));
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(button => button.AddContent(0, localizer.Button_No)));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(6);
        builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddComponentParameter(8, "Color", Color.Primary);
        builder.AddComponentParameter(9, "Variant", Variant.Filled);
        builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(button => button.AddContent(0, localizer.Button_Yes)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Отмена закрытия без сохранения.
    /// </summary>
    private void Cancel() => Dialog.Close<bool?>(null);

    /// <summary>
    /// Закрытие без сохранения.
    /// </summary>
    private void Decline() => Dialog.Close<bool?>(false);

    /// <summary>
    /// Закрытие с сохранением.
    /// </summary>
    private void Submit() => Dialog.Close<bool?>(true);
}
