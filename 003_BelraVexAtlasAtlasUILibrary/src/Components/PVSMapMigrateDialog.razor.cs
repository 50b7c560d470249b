/*
 * Builds a MudBlazor confirmation dialog by hand with a render tree: a loading spinner and a
 * localized message above Back and Continue buttons. Back cancels the cascaded dialog instance.
 * Continue runs Submit, which disables both buttons, shows the spinner and awaits the
 * caller-supplied function. It then closes the dialog with that function's boolean result. Submit
 * uses the spinner reference captured while the content renders, so the body must have rendered
 * before Continue is clicked.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using MudBlazor;

using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Components;

public partial class PVSMapMigrateDialog : ComponentBase
{
    /// <summary>
    /// Assigned by the reference capture in RenderDialogContent, so it stays null until the dialog
    /// body has rendered once.
    /// </summary>
    private LayoutLoadingCircle loadingCircle;
    /// <summary>
    /// Both buttons read this flag when rendering. Only Submit sets it, and it is never cleared, so
    /// the buttons stay disabled until the dialog closes.
    /// </summary>
    private bool buttonsDisabled = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        // Passes an empty handler so that a backdrop click runs no code of its own.
        builder.AddComponentParameter(1, "OnBackdropClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
        builder.AddAttribute(2, "DialogContent", new RenderFragment(this.RenderDialogContent));
        // Sequence numbers are fixed literals so Blazor's diffing can match nodes across renders.
        // The nested fragments use 3–20, and the actions use 21 onward.
        builder.AddAttribute(21, "DialogActions", new RenderFragment(this.RenderDialogActions));
        builder.CloseComponent();
    }

    private void RenderDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(3);
        builder.AddComponentParameter(4, "Class", "mt-5");
        builder.AddAttribute(5, "ChildContent", new RenderFragment(stackBuilder =>
        {
            stackBuilder.OpenComponent<LayoutLoadingCircle>(6);
            stackBuilder.AddComponentParameter(7, "Size", Size.Medium);
            // Keeps the rendered spinner instance so that Submit can call Show on it later.
            stackBuilder.AddComponentReferenceCapture(8, value => this.loadingCircle = (LayoutLoadingCircle)value);
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<MudText>(10);
            stackBuilder.AddAttribute(11, "ChildContent", new RenderFragment(this.RenderMigrationText));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one sentence from localized pieces: a bold, highlighted name, a space, part 1, a
    /// space, and then bold part 2. Part 3 follows directly with no space added.
    /// </summary>
    private void RenderMigrationText(RenderTreeBuilder builder)
    {
        builder.OpenElement(12, "b");
        builder.AddAttribute(13, "class", "highlighted-text-primary");
        builder.AddContent(14, this.localizer.EVBENOR_Studio_Map);
        builder.CloseElement();
        builder.AddContent(15, " ");
        builder.AddContent(16, this.localizer.Dialog_ApplyMigrations_p1);
        builder.AddContent(17, " ");
        builder.OpenElement(18, "b");
        builder.AddContent(19, this.localizer.Dialog_ApplyMigrations_p2);
        builder.CloseElement();
        builder.AddContent(20, this.localizer.Dialog_ApplyMigrations_p3);
    }

    private void RenderDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(22);
        builder.AddComponentParameter(23, "Disabled", this.buttonsDisabled);
        // Cancel closes the dialog without a result.
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.Dialog.Cancel()));
        builder.AddAttribute(25, "ChildContent", new RenderFragment(this.RenderBackButtonText));
        builder.CloseComponent();

        builder.OpenComponent<MudButton>(27);
        builder.AddComponentParameter(28, "Color", Color.Primary);
        builder.AddComponentParameter(29, "Variant", Variant.Filled);
        builder.AddComponentParameter(30, "Disabled", this.buttonsDisabled);
        builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.Submit));
        builder.AddAttribute(33, "ChildContent", new RenderFragment(this.RenderContinueButtonText));
        builder.CloseComponent();
    }

    private void RenderBackButtonText(RenderTreeBuilder builder)
    {
        builder.AddContent(26, this.localizer.Button_Back);
    }

    private void RenderContinueButtonText(RenderTreeBuilder builder)
    {
        builder.AddContent(34, this.localizer.Button_Continue);
    }

    /// <summary>
    /// Disabling comes first so a second click cannot start another submission while the spinner
    /// shows and the function runs.
    /// </summary>
    private async Task Submit()
    {
        this.buttonsDisabled = true;
        await this.loadingCircle.Show();
        bool r = await this.OnSubmitFunc();
        // The dialog's caller receives the function's true or false result.
        this.Dialog.Close(r);
    }

    [CascadingParameter]
    public IMudDialogInstance Dialog
    {
        get;
        set;
    }

    /// <summary>
    /// Leaving this unset only raises an editor warning. Submit invokes it without a null check.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public Func<Task<bool>> OnSubmitFunc
    {
        get;
        set;
    }

    [Inject]
    private AtlasLocalizationProvider localizer
    {
        get;
        set;
    }

    [Inject]
    private ThemeProvider themeProvider
    {
        get;
        set;
    }
}
