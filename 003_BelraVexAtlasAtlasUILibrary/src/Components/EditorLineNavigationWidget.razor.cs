/*
 * Floating widget that steps through the positions of one selected warning and places itself just
 * under an editor line. Set picks a warning and a position, and Next and Prev move a cyclic index
 * through that warning's Positions. All three go through OnNavigateInternal, which awaits the
 * OnNavigate callback before returning the chosen position. Show, Hide and SetOffset store anchor
 * coordinates and scroll offsets, which GetContainerStyle turns into CSS.
 */
using Microsoft.AspNetCore.Components;

using MudBlazor;

using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace BelraVex.Atlas.AtlasUILibrary.Components;


public partial class EditorLineNavigationWidget : ComponentBase
{
    [Parameter, EditorRequired]
    public required Func<AtlasWarning, AtlasWarningPosition, Task> OnNavigate { get; set; }

    public AtlasWarning SelectedWarning { get; private set; }

    private double top;
    private double left;
    private double minLeft;

    private double offsetY;
    private double offsetX;

    private int positionIndex;

    private bool visible;

    public void Show(double top, double left, double minLeft)
    {
        this.top = top;
        this.left = left;
        this.minLeft = minLeft;

        visible = true;
        InvokeAsync(StateHasChanged);
    }

    public void Hide()
    {
        visible = false;
        InvokeAsync(StateHasChanged);
    }

    public async Task Set(AtlasWarning warning, AtlasWarningPosition position)
    {
        SelectedWarning = warning;
        positionIndex = warning.Positions.IndexOf(position);
        await OnNavigateInternal();
    }

    public async Task<AtlasWarningPosition> Next()
    {
        positionIndex = GetNextPositionIndex(SelectedWarning);

        return await OnNavigateInternal();
    }

    /// <summary>
    /// Returns 0 when the warning differs from the selected one or the index is already at the last
    /// position, so navigation wraps; with 3 positions, index 2 gives 0.
    /// </summary>
    public int GetNextPositionIndex(AtlasWarning warning)
    {
        if ( warning != SelectedWarning
            || SelectedWarning is null
            || (SelectedWarning.Positions.Count - 1) < (positionIndex + 1))
            return 0;

        return positionIndex + 1;
    }

    public async Task<AtlasWarningPosition> Prev()
    {
        // Wraps backwards, so from index 0 with 3 positions it goes to 2.
        positionIndex = (positionIndex - 1 < 0) ? SelectedWarning.Positions.Count - 1 : positionIndex - 1;

        return await OnNavigateInternal();
    }

    async Task<AtlasWarningPosition> OnNavigateInternal()
    {
        var position = SelectedWarning.Positions[positionIndex];
        await OnNavigate.Invoke(SelectedWarning, position);
        return position;
    }

    public void SetOffset(double offsetX, double offsetY)
    {
        this.offsetX = offsetX;
        this.offsetY = offsetY;

        if (visible)
            InvokeAsync(StateHasChanged);
    }

    private string GetContainerStyle()
    {
        var relativeTop = (top - offsetY);

        // If the anchor has scrolled above the view, the widget is hidden instead of being drawn
        // at a negative top.
        if (relativeTop < 0)
            return "display: none";

        var relativeLeft = (left - offsetX);

        // Places the widget 26px below its anchor, with left never below minLeft; top 100, offsetY
        // 30, left 10, offsetX 50 and minLeft 20 give top 96px and left 20px.
        return $"top: {relativeTop + 26}px; left: {Math.Max(minLeft, relativeLeft)}px";
    }

    private string GetWarningMessageStyle()
    {
        if (SelectedWarning is null)
            return string.Empty;

        return $"border-left: 3px solid {UIUtils.GetSeverityColor(SelectedWarning.Severity)}";
    }
}
