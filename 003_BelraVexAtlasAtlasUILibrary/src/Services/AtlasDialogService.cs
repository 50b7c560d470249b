/*
 * Wraps MudBlazor's IDialogService so that alerts, confirmations and exception reports use shared
 * AlertDialog and ConfirmDialog components, with button captions taken from the localization
 * provider. Most public helpers build typed DialogParameters and pass them to one of three shared
 * show paths. RequestTitled waits until the dialog closes and returns its result. Open returns
 * once the dialog is shown, without waiting for it to close. OpenHandle returns the dialog
 * reference to the caller. In all three, options left null come from the title, and a blank title
 * removes the header.
 */
using System.Linq.Expressions;

using Microsoft.AspNetCore.Components;

using MudBlazor;

using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Components;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public class AtlasDialogService(IDialogService dialogService, AtlasLocalizationProvider localizer)
{
    private readonly IDialogService _dialogService = dialogService;

    /// <summary>
    /// Returns false only for a null exception. Cancellations return true without showing anything;
    /// TaskCanceledException derives from OperationCanceledException, so the second check catches
    /// both. AtlasError and EntityDeletedException show only their message, with an empty title and
    /// therefore no header. Any other exception is shown in full through AlertException.
    /// </summary>
    public async Task<bool> AlertIfError(Exception ex)
    {
        if (ex == null)
        {
            return false;
        }

        if (ex is TaskCanceledException or OperationCanceledException)
        {
            return true;
        }

        if (ex is AtlasError or EntityDeletedException)
        {
            await Alert(string.Empty, ex.Message);
        }
        else
        {
            await AlertException(ex);
        }

        return true;
    }

    public async Task Alert(
        string title,
        string text)
    {
        await Alert(title, text, localizer.Button_Close);
    }

    /// <summary>
    /// Goes through RequestTitled, so the task completes only after the user closes the alert.
    /// </summary>
    public async Task Alert(
        string title,
        string text,
        string okButton)
    {
        await RequestTitled<AlertDialog>(
            title,
            new DialogParameters<AlertDialog>
            {
                { x => x.Text, text },
                { x => x.Title, title },
                { x => x.OkButton, okButton }
            });
    }

    /// <summary>
    /// Unlike the text overload, this uses Open, so the task completes as soon as the dialog is
    /// shown.
    /// </summary>
    public async Task Alert(
        string title,
        RenderFragment renderFragment,
        string okButton)
    {
        await Open<AlertDialog>(
            title,
            new DialogParameters<AlertDialog>
            {
                { x => x.TextFragment, renderFragment },
                { x => x.Title, title },
                { x => x.OkButton, okButton }
            });
    }

    public async Task AlertException(
        Exception? ex)
    {
        if (ex == null)
        {
            return;
        }
        // ToString includes the type, message and stack trace, not just the message.
        await AlertException(ex.ToString());
    }

    public async Task AlertException(
        string text)
    {
        // Shown through Open, so callers do not wait for dismissal. No OkButton parameter is set
        // here.
        await Open<AlertDialog>(
            localizer.Exception,
            new DialogParameters<AlertDialog>
            {
                { x => x.Text, text },
                { x => x.Title, localizer.Exception }
            });
    }

    /// <summary>
    /// Hides the cancel button and awaits the close, but discards the result. backdropDisabled is
    /// passed through to the dialog component.
    /// </summary>
    public async Task ConfirmOneOption(
        string title,
        string text,
        string? button = null,
        bool backdropDisabled = false)
    {
        button ??= localizer.Button_OK;

        await RequestTitled<ConfirmDialog>(
            title,
            new DialogParameters<ConfirmDialog>
            {
                { x => x.Text, text },
                { x => x.Title, title },
                { x => x.OkButton, button },
                { x => x.HideCancelButton, true },
                { x => x.BackdropDisabled, backdropDisabled }
            });
    }

    public async Task<bool> Confirm(
        string title,
        string text,
        string? okButton = null,
        string? closeButton = null)
    {
        okButton ??= localizer.Button_OK;
        closeButton ??= localizer.Button_Cancel;

        DialogResult result = await RequestTitled<ConfirmDialog>(
            title,
            new DialogParameters<ConfirmDialog>
            {
                { x => x.Text, text },
                { x => x.Title, title },
                { x => x.OkButton, okButton },
                { x => x.CloseButton, closeButton }
            });

        // Any result not marked as canceled counts as a confirmation.
        return !result.Canceled;
    }

    public async Task<bool> Confirm(
        string title,
        RenderFragment renderFragment,
        string? okButton = null,
        string? closeButton = null,
        bool highlightOkButton = false)
    {
        okButton ??= localizer.Button_OK;
        closeButton ??= localizer.Button_Cancel;

        DialogResult result = await RequestTitled<ConfirmDialog>(
            title,
            new DialogParameters<ConfirmDialog>
            {
                { x => x.TextFragment, renderFragment },
                { x => x.Title, title },
                { x => x.OkButton, okButton },
                { x => x.CloseButton, closeButton },
                { x => x.HighlightOkButton, highlightOkButton }
            });

        return !result.Canceled;
    }

    /// <summary>
    /// Caller-supplied options are used as given and skip the title-based header rule. Parameters
    /// are passed to ShowAsync only when present. The null-forgiving operator assumes the reference
    /// always yields a result.
    /// </summary>
    public async Task<DialogResult> RequestTitled<T>(
        string title,
        DialogParameters<T>? parameters = null,
        DialogOptions? options = null) where T : ComponentBase
    {
        options ??= ConfigureOptions(title);

        IDialogReference reference;
        if (parameters == null)
        {
            reference = await _dialogService.ShowAsync<T>(title, options);
        }
        else
        {
            reference = await _dialogService.ShowAsync<T>(title, parameters, options);
        }

        return (await reference.Result)!;
    }

    /// <summary>
    /// An empty title gives NoHeader options unless the caller passes options.
    /// </summary>
    public async Task<DialogResult> Request<T>(
        DialogParameters<T>? parameters = null,
        DialogOptions? options = null) where T : ComponentBase
    {
        return await RequestTitled(string.Empty, parameters, options);
    }

    public async Task Open<T>(
        string title,
        DialogParameters<T>? parameters = null,
        DialogOptions? options = null) where T : ComponentBase
    {
        options ??= ConfigureOptions(title);

        if (parameters == null)
        {
            await _dialogService.ShowAsync<T>(title, options);
        }
        else
        {
            await _dialogService.ShowAsync<T>(title, parameters, options);
        }
    }

    /// <summary>
    /// The caller owns the returned reference and can await its Result or close the dialog itself.
    /// </summary>
    public async Task<IDialogReference> OpenHandle<T>(
        string title,
        DialogParameters<T>? parameters = null,
        DialogOptions? options = null) where T : ComponentBase
    {
        options ??= ConfigureOptions(title);

        if (parameters == null)
        {
            return await _dialogService.ShowAsync<T>(title, options);
        }
        return await _dialogService.ShowAsync<T>(title, parameters, options);
    }

    #region Static functions

    private static DialogOptions ConfigureOptions(string title)
    {
        // Example: a title of "" or "   " gives NoHeader = true. A title of "Delete" gives default
        // options with a header.
        return string.IsNullOrWhiteSpace(title)
            ? new DialogOptions { NoHeader = true }
            : new DialogOptions();
    }

    #endregion
}
