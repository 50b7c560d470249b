/*
 * Shows a warning comment in a multiline text field inside a dialog, either read-only or editable
 * depending on Editable. Typing writes straight back into the Comment parameter through
 * ValueChanged. Save closes the dialog with that text as a string result, and Close cancels it
 * without one. When Editable is false, the field is read-only, the length counter is hidden and
 * Save is not rendered, leaving Close as the only button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Components.Report.Dialogs;

public partial class WarningCommentDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the MudBlazor dialog host; Submit and the Close button both close the dialog
    /// through it.
    /// </summary>
    [CascadingParameter] public IMudDialogInstance? Dialog { get; set; }

    [Inject]
    private AtlasLocalizationProvider localizer { get; set; } = null!;

    /// <summary>
    /// Holds the caller's initial text and then the edited text, because ValueChanged assigns typed
    /// input back here.
    /// </summary>
    [Parameter]
    public string Comment { get; set; } = null!;

    [Parameter]
    public bool Editable { get; set; }

    /// <summary>
    /// Closes with Comment typed as string?, so the caller reads the result data as a nullable
    /// string.
    /// </summary>
    private void Submit() => Dialog!.Close<string?>(Comment);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "extra-wide-dialog");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudTextField<string>>(3);
            contentBuilder.AddComponentParameter(4, "Class", "input-multiline-dense pt-4");
            contentBuilder.AddComponentParameter(5, "Placeholder", localizer.MarkupPanel_EnterTheComment);
            contentBuilder.AddComponentParameter(6, "MaxLength", UIConsts.WarningCommentMaxLength);
            // Counter is null in read-only mode, which leaves out the character count; MaxLength
            // applies in both modes.
            contentBuilder.AddComponentParameter(7, "Counter", Editable ? (int?)UIConsts.WarningCommentMaxLength : null);
            contentBuilder.AddComponentParameter(8, "Variant", Variant.Outlined);
            contentBuilder.AddComponentParameter(9, "ReadOnly", !Editable);
            contentBuilder.AddComponentParameter(10, "AutoGrow", true);
            // Immediate pushes each keystroke into Comment, so Save sends the text as it currently
            // appears in the field.
            contentBuilder.AddComponentParameter(11, "Immediate", true);
            contentBuilder.AddComponentParameter(12, "Value", Comment);
            contentBuilder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Comment = value));
            contentBuilder.CloseComponent();
        }));
        // The action buttons sit in a nested row, with spacing 3, inside a full-width row.
        builder.AddAttribute(14, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<MudStack>(15);
            actionsBuilder.AddComponentParameter(16, "Class", "mud-width-full");
            actionsBuilder.AddComponentParameter(17, "Spacing", 0);
            actionsBuilder.AddComponentParameter(18, "Row", true);
            actionsBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                rowBuilder.OpenComponent<MudStack>(20);
                rowBuilder.AddComponentParameter(21, "Class", "margin-left-auto");
                rowBuilder.AddComponentParameter(22, "Spacing", 3);
                rowBuilder.AddComponentParameter(23, "Row", true);
                rowBuilder.AddAttribute(24, "ChildContent", (RenderFragment)RenderActionButtons);
                rowBuilder.CloseComponent();
            }));
            actionsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderActionButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(25);
        builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Dialog!.Cancel()));
        builder.AddAttribute(28, "ChildContent", (RenderFragment)RenderCloseText);
        builder.CloseComponent();

        // Save exists only in editable mode; read-only callers get just the Close button, which
        // cancels.
        if (Editable)
        {
            builder.OpenComponent<MudButton>(30);
            builder.AddComponentParameter(31, "Color", Color.Primary);
            builder.AddComponentParameter(32, "Variant", Variant.Filled);
            builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(36, "ChildContent", (RenderFragment)RenderSaveText);
            builder.CloseComponent();
        }
    }

    private void RenderCloseText(RenderTreeBuilder builder)
    {
        builder.AddContent(29, localizer.Button_Close);
    }

    private void RenderSaveText(RenderTreeBuilder builder)
    {
        builder.AddContent(37, localizer.Button_Save);
    }
}
