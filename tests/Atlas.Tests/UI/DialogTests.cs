/*
 * Renders a MudDialogProvider in a bUnit context with MudBlazor services, the Atlas localization
 * chain and AtlasDialogService. Each test first opens a dialog through Open, then reads or clicks
 * buttons by their text, then awaits the dialog's task through Closed. That order matters: the
 * task only completes after a click.
 */
using Bunit;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasUILibrary.Components;
using BelraVex.Atlas.AtlasUILibrary.Services;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

namespace Atlas.Tests.UI;

public class DialogTests : IAsyncLifetime
{
	private readonly BunitContext _context = new();
	private readonly IRenderedComponent<MudDialogProvider> _provider;
	private readonly AtlasDialogService _dialogs;

	public DialogTests()
	{
		// Loose mode answers MudBlazor's JS interop calls with defaults instead of failing the
		// render.
		_context.JSInterop.Mode = JSRuntimeMode.Loose;
		_context.Services.AddMudServices();
		_context.Services.AddAtlasLocalization(AppLanguageType.En);
		_context.Services.AddScoped<AtlasDialogService>();
		// The provider must be rendered before any dialog is opened, since dialogs only appear
		// inside it.
		_provider = _context.Render<MudDialogProvider>();
		_dialogs = _context.Services.GetRequiredService<AtlasDialogService>();
	}

	public Task InitializeAsync() => Task.CompletedTask;

	// MudBlazor's services dispose only asynchronously.
	public Task DisposeAsync() => _context.DisposeAsync().AsTask();

	/// <summary>Opens a dialog on the renderer and waits until its buttons are shown.</summary>
	private Task<T> Open<T>(Func<AtlasDialogService, Task<T>> open)
	{
		Task<T> result = null!;
		// The service is called on the renderer's dispatcher. Wait blocks only until the dialog
		// has been requested; the returned task stays pending until a button closes the dialog.
		_provider.InvokeAsync(() => { result = open(_dialogs); }).Wait();
		// The dialog renders asynchronously, so buttons are polled until at least one exists.
		_provider.WaitForState(() => Buttons().Length > 0);
		return result;
	}

	private string[] Buttons() => _provider.FindAll("button").Select(b => b.TextContent.Trim()).ToArray();

	/// <summary>
	/// Single throws if no button, or several buttons, have the label.
	/// </summary>
	private void Click(string label) => _provider.FindAll("button").Single(b => b.TextContent.Trim() == label).Click();

	/// <summary>
	/// The five-second limit turns a dialog that never closes into a TimeoutException instead of a
	/// hung test.
	/// </summary>
	private static async Task<T> Closed<T>(Task<T> result) => await result.WaitAsync(TimeSpan.FromSeconds(5));

	[Theory]
	[InlineData("OK", true)]
	[InlineData("Cancel", false)]
	public async Task ConfirmAnswersWhichButtonWasClicked(string button, bool expected)
	{
		var result = Open(d => d.Confirm("Title", "Text"));
		// Confirm shows exactly two buttons, in this order.
		Assert.Equal(new[] { "Cancel", "OK" }, Buttons());
		Click(button);
		Assert.Equal(expected, await Closed(result));
		Assert.Empty(Buttons());
	}

	[Fact]
	public async Task ConfirmOneOptionOffersOnlyItsButton()
	{
		// ConfirmOneOption is wrapped to return a value, so it fits the Task<T> that Open expects.
		var result = Open(async d => { await d.ConfirmOneOption("Title", "Text"); return true; });
		Assert.Equal(new[] { "OK" }, Buttons());
		Click("OK");
		await Closed(result);
		Assert.Empty(Buttons());
	}

	[Fact]
	public async Task AlertClosesOnItsButton()
	{
		var result = Open(async d => { await d.Alert("Title", "Text"); return true; });
		Assert.Contains("Text", _provider.Markup);
		Click("Close");
		await Closed(result);
		Assert.Empty(Buttons());
	}

	[Theory]
	[InlineData("Yes", false, true)]
	[InlineData("No", false, false)]
	[InlineData("Cancel", true, null)]
	public async Task GrpFileDialogAnswersYesNoOrCanceled(string button, bool canceled, bool? data)
	{
		// Yes and No must give a non-canceled result with a bool in Data. Cancel must give a
		// canceled result with null Data.
		var result = Open(d => d.Request<GRPFileDialog>());
		Click(button);
		DialogResult answer = await Closed(result);
		Assert.Equal(canceled, answer.Canceled);
		Assert.Equal(data, (bool?)answer.Data);
	}
}
