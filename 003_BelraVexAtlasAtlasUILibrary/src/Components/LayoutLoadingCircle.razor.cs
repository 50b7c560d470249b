/*
 * Loading overlay that stays visible while any locker id is registered. Show adds a locker and,
 * only while the overlay is hidden, swaps in new parameters and subscribes to their text and
 * cancel-button events so that changes rerender. Hide removes a locker, then hides the overlay and
 * unsubscribes once the set is empty. Cancelling disables the button, cancels the parameters'
 * token source and may show an info snack.
 */
using Microsoft.AspNetCore.Components;

using MudBlazor;

using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Services;

namespace BelraVex.Atlas.AtlasUILibrary.Components;


public partial class LayoutLoadingCircle : ComponentBase, IDisposable
{
    [Inject] ThemeProvider themeProvider { get; set; }
    [Inject] AtlasSnackbar snackbar { get; set; }

    [Parameter]
    public Size Size { get; set; } = Size.Medium;

    [Parameter]
    public int ZIndex { get; set; } = 1301;

    [Parameter]
    public bool AutoClose { get; set; }

    [Parameter]
    public bool Absolute { get; set; }

    bool visible;

    LoadingCircleParameters parameters;

    /// <summary>
    /// Ids keeping the overlay open; duplicates collapse, so two Show calls with the same id need
    /// only one Hide.
    /// </summary>
    readonly HashSet<string> _lockers = new();

    /// <summary>
    /// While the overlay is already visible, the locker is still added but the passed parameters
    /// are ignored.
    /// </summary>
    public async Task Show(string lockerId = null, LoadingCircleParameters parameters = null)
    {
        // Add new locker
        if (!string.IsNullOrEmpty(lockerId))
            _lockers.Add(lockerId);

        // If the loading dialog is already displayed -> do nothing
        if (visible) return;

        // Remove events of parameters
        if (this.parameters != null)
        {
            this.parameters.OnTextChanged -= OnEventNeedRender;
            this.parameters.OnCancelButtonDisabled -= OnEventNeedRender;
        }

        // Set new parameters and append events to parameters
        this.parameters = parameters ?? new LoadingCircleParameters();
        this.parameters.OnTextChanged += OnEventNeedRender;
        this.parameters.OnCancelButtonDisabled += OnEventNeedRender;

        // Show loader
        await ChangeVisibleState(true);
    }

    public async Task Hide(string lockerId = null)
    {
        // Passing no id, or an unknown one, removes nothing, so the overlay closes only when the
        // set is already empty.
        if (!string.IsNullOrEmpty(lockerId))
            _lockers.Remove(lockerId);

        // Re-enables cancel on every call, even when other lockers keep the overlay shown.
        parameters?.EnableCancelButton();

        if (_lockers.Count.Equals(0))
        {
            await ChangeVisibleState(false);

            // Remove events of parameters
            try
            {
                if (parameters is not null)
                {
                    parameters.OnTextChanged -= OnEventNeedRender;
                    parameters.OnCancelButtonDisabled -= OnEventNeedRender;
                }
            }
            catch { }
        }
    }

    async Task ChangeVisibleState(bool state)
    {
        visible = state;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// async void because it is an event handler; InvokeAsync moves the render onto the component's
    /// dispatcher.
    /// </summary>
    async void OnEventNeedRender(object sender, EventArgs a)
    {
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Any exception from disabling, cancelling or the snack is swallowed.
    /// </summary>
    void OnClickCancel()
    {
        try
        {
            parameters.DisableCancelButton();

            parameters.TokenSource.Cancel();

            if (!string.IsNullOrEmpty(parameters.CancelText))
                snackbar.AddInfoSnack(parameters.CancelText);
        }
        catch
        {

        }
    }

    void IDisposable.Dispose()
    {
        // Remove events of parameters
        try
        {
            if (parameters is not null)
            {
                parameters.OnTextChanged -= OnEventNeedRender;
                parameters.OnCancelButtonDisabled -= OnEventNeedRender;
            }
        }
        catch { }
    }
}
