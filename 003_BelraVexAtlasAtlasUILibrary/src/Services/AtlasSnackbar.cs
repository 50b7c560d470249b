/*
 * Wraps MudBlazor's ISnackbar so that every snack added without its own configure action hides the
 * close icon and closes when clicked. If a caller passes a configure action, that action replaces
 * these defaults instead of adding to them.
 */
using Microsoft.AspNetCore.Components;

using MudBlazor;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public class AtlasSnackbar(ISnackbar snackbar)
{
    private readonly ISnackbar _snackbar = snackbar;

    /// <summary>
    /// A single static handler shared by all snacks. It closes the clicked snack immediately and
    /// has no async work.
    /// </summary>
    private static readonly Func<Snackbar, Task> _onClickSnackbar = clickedSnackbar =>
    {
        clickedSnackbar.ForceClose();

        return Task.CompletedTask;
    };

    public Snackbar? AddInfoSnack(string text)
    {
        return Add(text, Severity.Info);
    }

    public Snackbar? AddSuccessSnack(string text)
    {
        return Add(text, Severity.Success);
    }

    /// <summary>
    /// Behaves like Add with Severity.Error. The key is passed through to ISnackbar unchanged.
    /// </summary>
    public Snackbar? AddErrorSnack(
        string message,
        Action<SnackbarOptions>? configure = null,
        string? key = null)
    {
        configure ??= ConfigureOptions;

        return _snackbar.Add(message, Severity.Error, configure, key);
    }

    public Snackbar? Add(
        string message,
        Severity severity = Severity.Normal,
        Action<SnackbarOptions>? configure = null,
        string? key = null)
    {
        configure ??= ConfigureOptions;

        return _snackbar.Add(message, severity, configure, key);
    }

    public Snackbar? Add(
        RenderFragment message,
        Severity severity = Severity.Normal,
        Action<SnackbarOptions>? configure = null,
        string? key = null)
    {
        configure ??= ConfigureOptions;

        return _snackbar.Add(message, severity, configure, key);
    }

    /// <summary>
    /// This is public, so a custom configure action can call it first and keep the default
    /// click-to-close behaviour.
    /// </summary>
    public void ConfigureOptions(SnackbarOptions options)
    {
        options.ShowCloseIcon = false;
        options.OnClick = _onClickSnackbar;
    }
}
