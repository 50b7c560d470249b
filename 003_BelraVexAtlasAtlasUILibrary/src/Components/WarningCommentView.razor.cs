/*
 * Renders one warning comment either as a read-only card or, while editMode is set, as a
 * WarningCommentEdit editor, and picks between the two on every render. The card shows the comment
 * text, the author, a localized date, an edited marker and icon buttons whose handlers forward
 * CommentAction to callbacks supplied by the parent. Edit and delete are enabled only when canEdit
 * holds, which combines the cascaded report read-only flag with CommentAction.CanManage for
 * UserName. Pressing edit sets editMode, and a successful save or a cancel clears it, so the
 * component alternates between the two trees with no other state.
 */
using System;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Extensions;


namespace BelraVex.Atlas.AtlasUILibrary.Components;


public class WarningCommentView : ComponentBase
{
    /// <summary>
    /// Raw SVG path markup passed as the MudIconButton Icon parameter; the three icon constants are
    /// used only by the buttons in the view-mode tree.
    /// </summary>
    private const string OpenInDialogIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 14H5v5h5v-2H7v-3zm-2-4h2V7h3V5H5v5zm12 7h-3v2h5v-5h-2v3zM14 5v2h3v3h2V5h-5z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16 9v10H8V9h8m-1.5-6h-5l-1 1H5v2h14V4h-3.5l-1-1zM18 7H6v12c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7z\"/>";

    /// <summary>
    /// Starts false, so the first render shows the read-only card; only ChangeEditMode writes it.
    /// </summary>
    private bool editMode;

    /// <summary>
    /// True only when the report is writable and CommentAction.CanManage accepts UserName; a
    /// writable report whose user CanManage rejects still yields false. It is evaluated on each
    /// access, so every render reflects the current state.
    /// </summary>
    private bool canEdit => !ReportStateContainer.ReadOnly && CommentAction.CanManage(UserName);

    /// <summary>
    /// Dereferenced by canEdit and GetTooltip without a null check, so an ancestor must cascade an
    /// IReportStateContainer before the card renders.
    /// </summary>
    [CascadingParameter]
    public IReportStateContainer ReportStateContainer { get; set; }

    /// <summary>
    /// EditorRequired only raises build-time warnings and is not enforced at runtime, which is why
    /// the callbacks below are null-checked before use.
    /// </summary>
    [Parameter, EditorRequired]
    public WarningCommentAction CommentAction { get; set; }

    [Parameter, EditorRequired]
    public Func<WarningCommentAction, Task> OnClickInfo { get; set; }

    [Parameter, EditorRequired]
    public Func<WarningAction, Task> OnClickDelete { get; set; }

    [Parameter, EditorRequired]
    public Func<WarningCommentAction, string, Task<bool>> OnClickSave { get; set; }

    /// <summary>
    /// Unlike the other callbacks, this one is not wrapped or null-checked here; it goes straight
    /// to the editor as its OnClickInfo.
    /// </summary>
    [Parameter, EditorRequired]
    public Func<string, Task<string>> OnClickInfoEdit { get; set; }

    [Parameter, EditorRequired]
    public string UserName { get; set; }

    [Inject]
    private AtlasLocalizationProvider localizer { get; set; }

    [Inject]
    private IUserContainer userContainer { get; set; }

    /// <summary>
    /// Sequence numbers are literal constants so Blazor's diffing can match each frame across
    /// renders; keep them unique and fixed when changing the tree. The edit branch returns early,
    /// so the editor and the card never render together.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (editMode)
        {
            builder.OpenComponent<WarningCommentEdit>(0);
            builder.AddComponentParameter(1, "Comment", CommentAction.Comment);
            builder.AddComponentParameter(2, "OnClickInfo", OnClickInfoEdit);
            // Save is routed through OnClickSaveInternal so that a successful save also leaves
            // edit mode; the editor supplies only the new text, and CommentAction is added here.
            builder.AddComponentParameter(3, "OnClickSave", new Func<string, Task<bool>>(OnClickSaveInternal));
            // Cancel is a plain Action rather than an EventCallback, so invoking it from the child
            // does not by itself re-render this component; ParentRenderFunc hands over
            // StateHasChanged so the child can request that render.
            builder.AddComponentParameter(4, "OnClickCancel", new Action(() => ChangeEditMode(false)));
            builder.AddComponentParameter(5, "ParentRenderFunc", new Action(StateHasChanged));
            builder.AddComponentParameter(6, "Editing", true);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudStack>(7);
        builder.AddComponentParameter(8, "Spacing", 1);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "markup-panel-comment-container");
            content.OpenComponent<MudText>(12);
            content.AddComponentParameter(13, "Typo", Typo.body2);
            content.AddAttribute(14, "ChildContent", (RenderFragment)(text =>
                text.AddContent(15, CommentAction.ToString(localizer))));
            content.CloseComponent();
            content.CloseElement();

            content.OpenComponent<MudStack>(17);
            content.AddComponentParameter(18, "Class", "column-gap-3");
            content.AddComponentParameter(19, "AlignItems", AlignItems.Center);
            content.AddComponentParameter(20, "Wrap", Wrap.Wrap);
            content.AddComponentParameter(21, "Spacing", 0);
            content.AddComponentParameter(22, "Row", true);
            content.AddAttribute(23, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudText>(24);
                header.AddComponentParameter(25, "Class", "bold-text");
                header.AddComponentParameter(26, "Typo", Typo.caption);
                header.AddAttribute(27, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(28, CommentAction.Author)));
                header.CloseComponent();

                header.OpenComponent<MudText>(30);
                header.AddComponentParameter(31, "Typo", Typo.caption);
                // The stored date is first passed through userContainer.GetUserDate and then
                // formatted with the user's CultureInfo, so two users can see different strings
                // for the same comment.
                header.AddAttribute(32, "ChildContent", (RenderFragment)(text =>
                    text.AddContent(33, AtlasUtils.DateToDayMonthYearHourMinute(
                        userContainer.GetUserDate(CommentAction.Date, false), userContainer.CultureInfo))));
                header.CloseComponent();

                // The italic edited marker and its tooltip appear only for edited comments; the
                // tooltip text comes from UIUtils.GetCommentEditedString.
                if (CommentAction.Edited)
                {
                    header.OpenComponent<MudTooltip>(34);
                    header.AddComponentParameter(35, "ShowOnFocus", false);
                    header.AddComponentParameter(36, "RootClass", "d-inline-flex");
                    header.AddComponentParameter(37, "Text", UIUtils.GetCommentEditedString(CommentAction, userContainer));
                    header.AddComponentParameter(38, "Placement", Placement.Top);
                    header.AddComponentParameter(39, "Delay", 500d);
                    header.AddAttribute(40, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudText>(41);
                        tooltip.AddComponentParameter(42, "Typo", Typo.caption);
                        tooltip.AddAttribute(43, "ChildContent", (RenderFragment)(text =>
                        {
                            text.OpenElement(44, "i");
                            text.AddContent(45, "(");
                            text.AddContent(46, localizer.MarkupPanel_Comment_Edited);
                            text.AddContent(47, ")");
                            text.CloseElement();
                        }));
                        tooltip.CloseComponent();
                    }));
                    header.CloseComponent();
                }

                header.OpenComponent<MudStack>(48);
                header.AddComponentParameter(49, "Class", "flex-grow-1");
                header.AddComponentParameter(50, "Spacing", 1);
                header.AddComponentParameter(51, "Row", true);
                header.AddAttribute(52, "ChildContent", (RenderFragment)(buttons =>
                {
                    buttons.OpenComponent<MudTooltip>(53);
                    buttons.AddComponentParameter(54, "ShowOnFocus", false);
                    // The button is the same in both cases, and OnClickInfoInternal runs either
                    // way; only the tooltip wording follows canEdit, so the parent callback
                    // decides what the dialog allows.
                    buttons.AddComponentParameter(55, "Text", canEdit ? localizer.MarkupPanel_EditInDialog : localizer.MarkupPanel_OpenInDialog);
                    buttons.AddComponentParameter(56, "Placement", Placement.Top);
                    buttons.AddComponentParameter(57, "Delay", 500d);
                    buttons.AddAttribute(58, "ChildContent", (RenderFragment)(tooltip =>
                    {
                        tooltip.OpenComponent<MudIconButton>(59);
                        // Creating the callback with this as receiver makes Blazor re-render this
                        // component after the handler completes.
                        tooltip.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickInfoInternal));
                        tooltip.AddComponentParameter(61, "Icon", OpenInDialogIcon);
                        tooltip.AddComponentParameter(62, "Size", Size.Small);
                        tooltip.CloseComponent();
                    }));
                    buttons.CloseComponent();

                    buttons.OpenComponent<MudStack>(64);
                    buttons.AddComponentParameter(65, "Class", "margin-left-auto");
                    buttons.AddComponentParameter(66, "Spacing", 1);
                    buttons.AddComponentParameter(67, "Row", true);
                    buttons.AddAttribute(68, "ChildContent", (RenderFragment)(actions =>
                    {
                        actions.OpenComponent<MudTooltip>(69);
                        actions.AddComponentParameter(70, "ShowOnFocus", false);
                        // In read-only mode the tooltip shows the read-only reason instead of the
                        // button label, which tells the user why the button is disabled.
                        actions.AddComponentParameter(71, "Text", GetTooltip(localizer.Button_Edit));
                        actions.AddComponentParameter(72, "Placement", Placement.Top);
                        actions.AddComponentParameter(73, "Delay", 500d);
                        actions.AddAttribute(74, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIconButton>(75);
                            // Only flips the flag; the re-render that swaps in the editor comes
                            // from the EventCallback bound to this component.
                            tooltip.AddComponentParameter(76, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChangeEditMode(true)));
                            tooltip.AddComponentParameter(77, "Icon", EditIcon);
                            tooltip.AddComponentParameter(78, "Size", Size.Small);
                            // Disabled whenever canEdit is false, whether because the report is
                            // read-only or because CanManage refuses UserName.
                            tooltip.AddComponentParameter(79, "Disabled", !canEdit);
                            tooltip.CloseComponent();
                        }));
                        actions.CloseComponent();

                        actions.OpenComponent<MudTooltip>(81);
                        actions.AddComponentParameter(82, "ShowOnFocus", false);
                        actions.AddComponentParameter(83, "Text", GetTooltip(localizer.Button_Delete));
                        actions.AddComponentParameter(84, "Placement", Placement.Top);
                        actions.AddComponentParameter(85, "Delay", 500d);
                        actions.AddAttribute(86, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIconButton>(87);
                            tooltip.AddComponentParameter(88, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickDeleteInternal));
                            tooltip.AddComponentParameter(89, "Icon", DeleteIcon);
                            tooltip.AddComponentParameter(90, "Size", Size.Small);
                            tooltip.AddComponentParameter(91, "Disabled", !canEdit);
                            tooltip.CloseComponent();
                        }));
                        actions.CloseComponent();
                    }));
                    buttons.CloseComponent();
                }));
                header.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns true only when a save callback exists and reports success, and in that case clears
    /// edit mode. A missing callback or a false result returns false and leaves the editor open
    /// with its text, so the user can retry or cancel.
    /// </summary>
    private async Task<bool> OnClickSaveInternal(string newComment)
    {
        var success = OnClickSave != null;
        if (success)
        {
            success = await OnClickSave(CommentAction, newComment);
        }
        if (success)
        {
            ChangeEditMode(false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// With no callback set, the click does nothing.
    /// </summary>
    private async Task OnClickInfoInternal()
    {
        if (OnClickInfo != null)
        {
            await OnClickInfo(CommentAction);
        }
    }

    /// <summary>
    /// Hands the whole CommentAction to the parent, which decides what deletion means; no state
    /// changes here.
    /// </summary>
    private async Task OnClickDeleteInternal()
    {
        if (OnClickDelete != null)
        {
            await OnClickDelete(CommentAction);
        }
    }

    /// <summary>
    /// When read-only, returns whatever ReadOnlyReasonFunc yields, or null if no function is set;
    /// otherwise returns normalReason unchanged. A writable report where CanManage fails still gets
    /// normalReason even though the button is disabled.
    /// </summary>
    private string GetTooltip(string normalReason)
    {
        if (ReportStateContainer.ReadOnly)
        {
            return ReportStateContainer.ReadOnlyReasonFunc?.Invoke();
        }
        return normalReason;
    }

    /// <summary>
    /// Does not call StateHasChanged itself; a render follows only when the calling path triggers
    /// one, such as an EventCallback bound to this component or the StateHasChanged passed as
    /// ParentRenderFunc.
    /// </summary>
    private void ChangeEditMode(bool state)
    {
        editMode = state;
    }
}
