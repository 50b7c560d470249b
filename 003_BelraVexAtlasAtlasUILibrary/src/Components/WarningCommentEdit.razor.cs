/*
 * A comment editor for a warning: a multiline text field above a row with an edit-in-dialog icon
 * button and two chips, Reset/Cancel and Save, built by hand in BuildRenderTree and three nested
 * render methods. The typed text lives in Comment, which the field writes back on every keystroke.
 * The parent gets the text only through the OnClickSave, OnClickCancel and OnClickInfo callbacks.
 * The cascaded IReportStateContainer's ReadOnly flag disables every control and switches the
 * tooltips to its read-only reason. Clicks go through the *Internal handlers, which apply
 * ClearAfterSave/ClearAfterCancel, restore the text after a rejected save and call
 * ParentRenderFunc.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Components;

public class WarningCommentEdit : ComponentBase
{
    /// <summary>
    /// SVG path markup, passed in RenderActionRow as the Icon of the MudIconButton.
    /// </summary>
    private const string ExpandIcon =
        "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 14H5v5h5v-2H7v-3zm-2-4h2V7h3V5H5v5zm12 7h-3v2h5v-5h-2v3zM14 5v2h3v3h2V5h-5z\"/>";

    [Inject]
    private AtlasLocalizationProvider localizer
    {
        get;
        set;
    }

    /// <summary>
    /// Must be cascaded by an ancestor, because every render reads ReadOnly and ReadOnlyReasonFunc
    /// from it without a null check.
    /// </summary>
    [CascadingParameter]
    public IReportStateContainer ReportStateContainer
    {
        get;
        set;
    }

    /// <summary>
    /// The text field writes each edit back here. There is no CommentChanged callback, so the
    /// parent sees the text only when it is passed to one of its callbacks.
    /// </summary>
    [Parameter]
    public string Comment
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the text to save and returns whether it was saved: true leads to ParentRenderFunc,
    /// false puts the text back into the field. When this is null, Save only applies
    /// ClearAfterSave.
    /// </summary>
    [Parameter]
    public Func<string, Task<bool>> OnClickSave
    {
        get;
        set;
    }

    /// <summary>
    /// Called on every Reset/Cancel click, before ParentRenderFunc and before ClearAfterCancel
    /// empties the text.
    /// </summary>
    [Parameter]
    public Action OnClickCancel
    {
        get;
        set;
    }

    /// <summary>
    /// Receives the current text and returns a replacement. A null or blank result changes nothing;
    /// any other result replaces Comment and is saved at once.
    /// </summary>
    [Parameter]
    public Func<string, Task<string>> OnClickInfo
    {
        get;
        set;
    }

    /// <summary>
    /// Optional; called after a successful save and after every cancel.
    /// </summary>
    [Parameter]
    public Action ParentRenderFunc
    {
        get;
        set;
    }

    /// <summary>
    /// When true, the field is emptied before OnClickSave is awaited and refilled if the save
    /// returns false.
    /// </summary>
    [Parameter]
    public bool ClearAfterSave
    {
        get;
        set;
    }

    [Parameter]
    public bool ClearAfterCancel
    {
        get;
        set;
    }

    /// <summary>
    /// Only switches the first chip's label between Cancel (true) and Reset (false); the click does
    /// the same in both cases.
    /// </summary>
    [Parameter]
    public bool Editing
    {
        get;
        set;
    }

    /// <summary>
    /// The sequence numbers are fixed literals so that Blazor's diff can match frames between
    /// renders. Keep them constant and increasing within each builder when adding controls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Spacing", 1);
        builder.AddAttribute(2, "ChildContent", new RenderFragment(this.RenderContent));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // MaxLength and Counter use the same UIConsts limit. Immediate makes ValueChanged fire on
        // each keystroke rather than on blur, so the Save chip's blank-text check follows the
        // typing.
        builder.OpenComponent<MudTextField<string>>(3);
        builder.AddComponentParameter(4, "Class", "input-multiline-dense");
        builder.AddComponentParameter(5, "Placeholder", this.localizer.MarkupPanel_EnterTheComment);
        builder.AddComponentParameter(6, "Lines", 3);
        builder.AddComponentParameter(7, "MaxLines", 5);
        builder.AddComponentParameter(8, "MaxLength", UIConsts.WarningCommentMaxLength);
        builder.AddComponentParameter(9, "Counter", UIConsts.WarningCommentMaxLength);
        builder.AddComponentParameter(10, "Variant", Variant.Outlined);
        builder.AddComponentParameter(11, "ReadOnly", this.ReportStateContainer.ReadOnly);
        builder.AddComponentParameter(12, "AutoGrow", true);
        builder.AddComponentParameter(13, "Immediate", true);
        builder.AddComponentParameter(14, "Value", this.Comment);
        // The callback is created with this component as receiver, so the component re-renders
        // after each change and the Save chip recomputes Disabled.
        builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { this.Comment = value; }));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(17);
        builder.AddComponentParameter(18, "AlignItems", AlignItems.Center);
        builder.AddComponentParameter(19, "Spacing", 0);
        builder.AddComponentParameter(20, "Row", true);
        builder.AddAttribute(21, "ChildContent", new RenderFragment(this.RenderActionRow));
        builder.CloseComponent();
    }

    private void RenderActionRow(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTooltip>(22);
        builder.AddComponentParameter(23, "ShowOnFocus", false);
        // Shows the edit-in-dialog hint normally and the read-only reason when the report is
        // read-only.
        builder.AddComponentParameter(24, "Text", this.GetTooltip(this.localizer.MarkupPanel_EditInDialog));
        builder.AddComponentParameter(25, "Delay", 500d);
        builder.AddAttribute(26, "ChildContent", new RenderFragment(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudIconButton>(27);
            // Starts the dialog flow of OnClickInfoInternal.
            tooltipBuilder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClickInfoInternal));
            tooltipBuilder.AddComponentParameter(29, "Icon", ExpandIcon);
            tooltipBuilder.AddComponentParameter(30, "Size", Size.Small);
            tooltipBuilder.AddComponentParameter(31, "Disabled", this.ReportStateContainer.ReadOnly);
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudStack>(33);
        builder.AddComponentParameter(34, "Class", "margin-left-auto");
        builder.AddComponentParameter(35, "Spacing", 0);
        builder.AddComponentParameter(36, "Row", true);
        builder.AddAttribute(37, "ChildContent", new RenderFragment(this.RenderButtons));
        builder.CloseComponent();
    }

    private void RenderButtons(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTooltip>(38);
        builder.AddComponentParameter(39, "ShowOnFocus", false);
        builder.AddComponentParameter(40, "RootClass", "flex-tooltip");
        builder.AddComponentParameter(41, "Text", this.ReportStateContainer.ReadOnlyReasonFunc?.Invoke());
        builder.AddComponentParameter(42, "Delay", 500d);
        // Disabled = !ReadOnly, so this tooltip, like the one on the Save chip, appears only in
        // read-only mode, where it explains why via ReadOnlyReasonFunc.
        builder.AddComponentParameter(43, "Disabled", !this.ReportStateContainer.ReadOnly);
        builder.AddAttribute(44, "ChildContent", new RenderFragment(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudChip<string>>(45);
            tooltipBuilder.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClickCancelInternal));
            tooltipBuilder.AddComponentParameter(47, "Size", Size.Small);
            tooltipBuilder.AddComponentParameter(48, "Label", true);
            tooltipBuilder.AddComponentParameter(49, "Disabled", this.ReportStateContainer.ReadOnly);
            tooltipBuilder.AddAttribute(50, "ChildContent", new RenderFragment(chipBuilder =>
            {
                chipBuilder.AddContent(51, this.Editing ? this.localizer.Button_Cancel : this.localizer.Button_Reset);
            }));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTooltip>(53);
        builder.AddComponentParameter(54, "ShowOnFocus", false);
        builder.AddComponentParameter(55, "RootClass", "flex-tooltip");
        builder.AddComponentParameter(56, "Text", this.ReportStateContainer.ReadOnlyReasonFunc?.Invoke());
        builder.AddComponentParameter(57, "Delay", 500d);
        builder.AddComponentParameter(58, "Disabled", !this.ReportStateContainer.ReadOnly);
        builder.AddAttribute(59, "ChildContent", new RenderFragment(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudChip<string>>(60);
            tooltipBuilder.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClickSaveInternal));
            tooltipBuilder.AddComponentParameter(62, "Variant", Variant.Filled);
            tooltipBuilder.AddComponentParameter(63, "Color", Color.Primary);
            tooltipBuilder.AddComponentParameter(64, "Size", Size.Small);
            // Save needs visible text: null, empty or whitespace-only text such as "   " keeps it
            // disabled.
            tooltipBuilder.AddComponentParameter(65, "Disabled", this.ReportStateContainer.ReadOnly || string.IsNullOrWhiteSpace(this.Comment));
            tooltipBuilder.AddComponentParameter(66, "Label", true);
            tooltipBuilder.AddAttribute(67, "ChildContent", new RenderFragment(chipBuilder =>
            {
                chipBuilder.AddContent(68, this.localizer.Button_Save);
            }));
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task OnClickSaveInternal()
    {
        // The text is captured before the optional clear, so the callback gets what was typed and
        // a rejected save can restore it. Example: with ClearAfterSave true and Comment "abc", the
        // field is emptied and OnClickSave("abc") runs; true keeps it empty and calls
        // ParentRenderFunc, false puts "abc" back.
        string commentBuf = this.Comment;
        if (this.ClearAfterSave)
        {
            // The clear happens before the await, so the field already shows empty while the save
            // is pending.
            this.Comment = string.Empty;
        }

        if (this.OnClickSave != null)
        {
            if (await this.OnClickSave(commentBuf))
            {
                this.ParentRenderFunc?.Invoke();
            }
            else
            {
                this.Comment = commentBuf;
            }
        }
    }

    private void OnClickCancelInternal()
    {
        // The order is the parent callback, then the parent re-render, then the optional clear.
        // This component re-renders itself once the click event completes, which shows the cleared
        // text.
        this.OnClickCancel?.Invoke();
        this.ParentRenderFunc?.Invoke();
        if (this.ClearAfterCancel)
        {
            this.Comment = string.Empty;
        }
    }

    private async Task OnClickInfoInternal()
    {
        if (this.OnClickInfo == null)
        {
            return;
        }

        string newComment = await this.OnClickInfo(this.Comment);
        if (string.IsNullOrWhiteSpace(newComment))
        {
            return;
        }

        // Going through OnClickSaveInternal means ClearAfterSave, the restore on failure and
        // ParentRenderFunc apply to dialog edits just as to a Save click.
        this.Comment = newComment;
        await this.OnClickSaveInternal();
    }

    private string GetTooltip(
        string normalReason)
    {
        // Gives null when the report is read-only and ReadOnlyReasonFunc is unset; the tooltip
        // then gets null text.
        return this.ReportStateContainer.ReadOnly
            ? this.ReportStateContainer.ReadOnlyReasonFunc?.Invoke()
            : normalReason;
    }
}
