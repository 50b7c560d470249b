/*
 * Blazor grid cell that shows a warning's location, either as a full normalized file path or as
 * the bare file name, and passes position clicks up to the parent callback together with its own
 * Warning. On desktop it subscribes to the report state container's base-path and source-tree-root
 * change events so the full path is recomputed and re-rendered, and it removes those handlers on
 * dispose.
 */
using System;
using System.Threading.Tasks;

using MudBlazor;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using BelraVex.Atlas.AtlasCoreLibrary.Classes;

using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Classes;

using BelraVex.Atlas.AtlasCoreLibrary.Extensions;

namespace BelraVex.Atlas.AtlasUILibrary.Components.PVSGrid;

public partial class PVSGridWarningPositionCell : SmartRenderSetParameters, IDisposable
{
	private bool open = false;
	/// <summary>
	/// Recomputed on every parameter set and, when ShowFullPath is true, whenever the container's
	/// path settings change.
	/// </summary>
	private string warningPath;

	[CascadingParameter] public IReportStateContainer ReportStateContainer { get; set; }

	[Parameter, EditorRequired]
	public AtlasWarning Warning { get; set; }

	[Parameter, EditorRequired]
	public Func<AtlasWarning, AtlasWarningPosition, Task> OnPositionClick { get; set; }

	[Parameter]
	public bool ShowFullPath { get; set; }

	protected override void OnParametersSet()
	{
		SetWarningPath();
	}

	protected override void OnInitialized()
	{
		if (UIMeta.IsDesktop)
		{
			// Dispose checks the same IsDesktop condition, so the handlers are removed only where
			// they were added.
			ReportStateContainer.BasePathChanged += OnSettingsChanged;
			ReportStateContainer.SourceTreeRootChanged += OnSettingsChanged;
		}
	}

	private async void OnSettingsChanged(object sender, EventArgs a)
	{
		if (ShowFullPath)
		{
			SetWarningPath();
			// The event may be raised outside the renderer, so StateHasChanged is run through
			// InvokeAsync on the component's dispatcher.
			await InvokeAsync(StateHasChanged);
		}
	}

	private void SetWarningPath()
	{
		// The full path depends on the container's current source tree root, base path and
		// map-loaded flag.
		warningPath = ShowFullPath ? 
			Warning.GetNormalizedFilePath(
				ReportStateContainer.GetCurrentSourceTreeRoot(),
				ReportStateContainer.GetCurrentBasePath(),
				ReportStateContainer.IsPVSMapLoaded
			) : 
			Warning.GetFileName();
	}

	private void OnClickOpen()
	{
		open = !open;
	}

	private async Task OnPositionClickInternal(MouseEventArgs args, AtlasWarningPosition position)
	{
		// The cell's own Warning is passed along so the parent knows which warning the position
		// belongs to.
		await OnPositionClick(Warning, position);
	}

	void IDisposable.Dispose()
	{
		if (UIMeta.IsDesktop)
		{
			ReportStateContainer.BasePathChanged -= OnSettingsChanged;
			ReportStateContainer.SourceTreeRootChanged -= OnSettingsChanged;
		}
	}
}
