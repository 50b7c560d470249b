/*
 * Lets the user pick a warning status and write a comment for a set of warnings, then returns that
 * set, the status and the comment to the dialog's caller. The set is chosen once, after the first
 * render. It holds the warnings whose normalized file path starts with Path, or else those whose
 * code equals Code, or else every warning passed in. Until that filtering finishes, the loading
 * flag shows a spinner in place of the count and disables the comment field and the submit button.
 * The status select and the comment field write straight into component fields, which
 * OnClickSubmit packs into the dialog result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using System.Collections.Generic;

namespace BelraVex.Atlas.AtlasUILibrary.Components.PVSGrid;

public class PVSGridCommentDialog : ComponentBase
{
    [CascadingParameter]
    private IMudDialogInstance MudDialog { get; set; } = null!;

    [Inject]
    private AtlasLocalizationProvider localizer { get; set; } = null!;

    [Parameter, EditorRequired]
    public IReportStateContainer ReportStateContainer { get; set; } = null!;

    [Parameter, EditorRequired]
    public List<AtlasWarning> Warnings { get; set; } = null!;

    [Parameter]
    public WarningStatusType InitStatus { get; set; }

    [Parameter]
    public string? Path { get; set; }

    [Parameter]
    public string? Code { get; set; }

    /// <summary>
    /// Bound to the text field and empty until the user types; whether it is empty decides the
    /// submit button's label.
    /// </summary>
    private string comment = string.Empty;

    /// <summary>
    /// True from construction until the first OnAfterRender pass has filtered the warnings; the
    /// count fragment, the text field and the submit button all read it.
    /// </summary>
    private bool loading = true;

    /// <summary>
    /// Warnings the dialog will act on; starts empty and is replaced once in OnAfterRender, and the
    /// submit button stays disabled until then.
    /// </summary>
    private List<AtlasWarning> fitWarnings = [];

    /// <summary>
    /// Count shown in bold inside the header: a small indeterminate spinner while loading, then the
    /// filtered count as plain text.
    /// </summary>
    private RenderFragment WarningsCountFragment => builder =>
    {
        builder.OpenComponent<EmptyContainer>(71);
        builder.AddAttribute(72, "ChildContent", (RenderFragment)(childBuilder =>
        {
            if (loading)
            {
                childBuilder.OpenComponent<MudProgressCircular>(73);
                childBuilder.AddComponentParameter(74, "Class", "align-self-center mx-1");
                childBuilder.AddComponentParameter(75, "Style", "height: 14px; width: 14px");
                childBuilder.AddComponentParameter(76, "Color", Color.Primary);
                childBuilder.AddComponentParameter(77, "Indeterminate", true);
                childBuilder.CloseComponent();
                return;
            }

            childBuilder.AddContent(78, fitWarningsCount);
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Cached size of fitWarnings; it stays 0 while loading, so the header's localized word form is
    /// the one for zero until the real count arrives.
    /// </summary>
    private int fitWarningsCount;

    /// <summary>
    /// Currently selected status; seeded from InitStatus and afterwards changed only by the select.
    /// </summary>
    private WarningStatusType status;

    protected override void OnInitialized()
    {
        // Copied once, because OnInitialized runs once per instance; a later change to InitStatus
        // from the parent does not override the user's pick.
        status = InitStatus;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Filters only once: StateHasChanged below triggers another render and another
        // OnAfterRender, so without this guard the component would filter and re-render endlessly.
        if (!firstRender)
        {
            return;
        }

        // Path wins over Code when both are set, in the same order RenderHeader checks them.
        // Before the prefix test, each path is normalized against the report's current source tree
        // root, its base path and whether a PVS map is loaded; e.g. Path "src/core" keeps a
        // warning normalized to "src/core/a.cs".
        if (!string.IsNullOrEmpty(Path))
        {
            fitWarnings = Warnings.Where(w => w.GetNormalizedFilePath(ReportStateContainer.GetCurrentSourceTreeRoot(), ReportStateContainer.GetCurrentBasePath(), ReportStateContainer.IsPVSMapLoaded).StartsWith(Path)).ToList();
        }
        else if (!string.IsNullOrEmpty(Code))
        {
            // Matching ignores case, so Code "v501" keeps a warning whose code is "V501".
            fitWarnings = Warnings.Where(w => w.Code.Equals(Code, StringComparison.OrdinalIgnoreCase)).ToList();
        }
        else
        {
            // No filter applies: the caller's own list instance is used and later returned in the
            // result.
            fitWarnings = Warnings;
        }

        // This runs after rendering, so the new count and loading=false reach the screen only
        // through the StateHasChanged call that follows.
        fitWarningsCount = fitWarnings.Count();
        loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// The result data is a tuple of the filtered list, the chosen status and the comment, which
    /// may be empty; the Cancel button closes the dialog as canceled instead.
    /// </summary>
    private void OnClickSubmit() => MudDialog.Close((fitWarnings, status, comment));

    /// <summary>
    /// Sequence numbers here are fixed literals that Blazor's diff uses to match frames between
    /// renders; keep each one constant and distinct within its builder when editing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Class", "wide-dialog");
        builder.AddAttribute(2, "DialogContent", (RenderFragment)RenderDialogContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)RenderDialogActions);
        builder.CloseComponent();
    }

    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(55);
        builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => MudDialog.Cancel()));
        builder.AddAttribute(58, "ChildContent", (RenderFragment)RenderCancelText);
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(60);
        builder.AddComponentParameter(61, "Color", Color.Primary);
        builder.AddComponentParameter(62, "Variant", Variant.Filled);
        // Submit stays disabled until the filtered list and its count exist.
        builder.AddComponentParameter(63, "Disabled", loading);
        builder.AddComponentParameter(64, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickSubmit));
        builder.AddAttribute(66, "ChildContent", (RenderFragment)RenderSubmitText);
        builder.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(5);
        builder.AddComponentParameter(6, "Class", "mt-3");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<MudText>(8);
            stackBuilder.AddAttribute(9, "ChildContent", (RenderFragment)RenderHeader);
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<MudSelect<WarningStatusType>>(32);
            stackBuilder.AddComponentParameter(33, "Label", localizer.WarningStatus);
            stackBuilder.AddComponentParameter(34, "Value", status);
            // Writes the pick back into status, and the next render passes it to the select
            // through Value.
            stackBuilder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<WarningStatusType>(this, value => status = value));
            stackBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(selectBuilder =>
            {
                // Only the statuses in UIConsts.MarkupStatusOptions are offered, each labeled with
                // its localized name.
                foreach (var option in UIConsts.MarkupStatusOptions)
                {
                    selectBuilder.OpenComponent<MudSelectItem<WarningStatusType>>(37);
                    selectBuilder.AddComponentParameter(38, "Value", option);
                    selectBuilder.AddAttribute(39, "ChildContent", (RenderFragment)(itemBuilder =>
                        itemBuilder.AddContent(40, localizer.GetLocalizedWarningStatusType(option))));
                    selectBuilder.CloseComponent();
                }
            }));
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<MudTextField<string>>(42);
            stackBuilder.AddComponentParameter(43, "Class", "input-multiline-dense");
            stackBuilder.AddComponentParameter(44, "Placeholder", localizer.MarkupPanel_EnterTheComment);
            stackBuilder.AddComponentParameter(45, "Lines", 3);
            stackBuilder.AddComponentParameter(46, "MaxLines", 5);
            stackBuilder.AddComponentParameter(47, "MaxLength", UIConsts.WarningCommentMaxLength);
            stackBuilder.AddComponentParameter(48, "Counter", UIConsts.WarningCommentMaxLength);
            stackBuilder.AddComponentParameter(49, "Variant", Variant.Outlined);
            stackBuilder.AddComponentParameter(50, "Disabled", loading);
            stackBuilder.AddComponentParameter(51, "AutoGrow", true);
            // Immediate makes ValueChanged fire on each input, so comment updates while the user
            // types and the submit label switches as soon as text appears.
            stackBuilder.AddComponentParameter(52, "Immediate", true);
            stackBuilder.AddComponentParameter(53, "Value", comment);
            stackBuilder.AddComponentParameter(54, "ValueChanged", EventCallback.Factory.Create<string>(this, value => comment = value));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Inline", true);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.AddContent(13, localizer.ReportTab_Grid_Dialog_ChangeStatus_Header_p1);
            textBuilder.AddContent(14, " ");
            textBuilder.OpenElement(15, "b");
            textBuilder.AddContent(16, WarningsCountFragment);
            textBuilder.CloseElement();
            textBuilder.AddContent(17, " ");
            // The localizer picks the word form from fitWarningsCount, so it changes when the
            // count arrives.
            textBuilder.AddContent(18, localizer.GetLocalizedWarningsStringByCount(fitWarningsCount, null));
        }));
        builder.CloseComponent();

        // The return keeps the Code line out when Path is set, matching the filter precedence in
        // OnAfterRender.
        if (!string.IsNullOrEmpty(Path))
        {
            builder.OpenElement(19, "span");
            builder.AddContent(20, localizer.ReportTab_Grid_Dialog_ChangeStatus_Header_p3_Path);
            builder.AddContent(21, " ");
            builder.OpenElement(22, "b");
            builder.OpenElement(23, "i");
            builder.AddContent(24, Path);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        if (!string.IsNullOrEmpty(Code))
        {
            builder.OpenElement(25, "span");
            builder.AddContent(26, localizer.ReportTab_Grid_Dialog_ChangeStatus_Header_p3_Code);
            builder.AddContent(27, " ");
            builder.OpenElement(28, "b");
            builder.OpenElement(29, "i");
            builder.AddContent(30, Code);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    private void RenderCancelText(RenderTreeBuilder builder)
    {
        builder.AddContent(59, localizer.Button_Cancel);
    }

    private void RenderSubmitText(RenderTreeBuilder builder)
    {
        // An empty or null comment is allowed: the button then shows the no-comment label instead
        // of OK, and submitting still closes the dialog with that comment.
        if (string.IsNullOrEmpty(comment))
        {
            builder.OpenElement(67, "span");
            builder.AddContent(68, localizer.ReportTab_Grid_Dialog_ChangeStatus_NoComment);
            builder.CloseElement();
            return;
        }

        builder.OpenElement(69, "span");
        builder.AddContent(70, localizer.Button_OK);
        builder.CloseElement();
    }
}
