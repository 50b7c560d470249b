/*
 * Renders a menu item that toggles a boolean, showing one icon when Value is true and a blank icon
 * otherwise, followed by the label. A click flips Value, reports it through ValueChanged for
 * two-way binding, then awaits the optional OnClick. AutoClose is passed straight through to
 * MudMenuItem.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BelraVex.Atlas.AtlasUILibrary.Components.PVSGrid;

public class PVSGridSwitchMenuItem : ComponentBase
{
    /// <summary>
    /// SVG path markup handed to MudIcon for the true state.
    /// </summary>
    private const string CheckedIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.11 0 2-.9 2-2V5c0-1.1-.89-2-2-2zm-9 14l-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";

    /// <summary>
    /// Markup for the false state and the trailing slot, rendered at the same Small size as the
    /// true-state icon.
    /// </summary>
    private const string EmptyIcon = "<path fill=\"none\" d=\"M0,0l24,24\"/>";

    [Parameter]
    public bool Value { get; set; }

    [Parameter]
    public EventCallback<bool> ValueChanged { get; set; }

    [Parameter]
    public string Label { get; set; } = null!;

    [Parameter]
    public bool AutoClose { get; set; } = true;

    /// <summary>
    /// Optional follow-up action; the null check in OnClickItem makes leaving it unset valid.
    /// </summary>
    [Parameter]
    public Func<Task> OnClick { get; set; } = null!;

    private async Task OnClickItem()
    {
        // Value is flipped locally first, so the icon changes on the re-render after the click
        // even when the parent does not bind ValueChanged.
        Value = !Value;
        await ValueChanged.InvokeAsync(Value);

        // OnClick runs only after ValueChanged has been awaited, so the parent's bound state
        // already holds the new value when OnClick runs.
        if (OnClick is not null)
        {
            await OnClick.Invoke();
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudMenuItem>(0);
        builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClickItem));
        builder.AddComponentParameter(2, "AutoClose", AutoClose);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(itemBuilder =>
        {
            itemBuilder.OpenComponent<MudStack>(4);
            itemBuilder.AddComponentParameter(5, "AlignItems", AlignItems.Center);
            itemBuilder.AddComponentParameter(6, "Spacing", 2);
            itemBuilder.AddComponentParameter(7, "Row", true);
            itemBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(rowBuilder =>
            {
                if (Value)
                {
                    rowBuilder.OpenComponent<MudIcon>(9);
                    rowBuilder.AddComponentParameter(10, "Icon", CheckedIcon);
                    rowBuilder.AddComponentParameter(11, "Color", Color.Primary);
                    rowBuilder.AddComponentParameter(12, "Size", Size.Small);
                    rowBuilder.CloseComponent();
                }
                else
                {
                    rowBuilder.OpenComponent<MudIcon>(13);
                    rowBuilder.AddComponentParameter(14, "Icon", EmptyIcon);
                    rowBuilder.AddComponentParameter(15, "Size", Size.Small);
                    rowBuilder.CloseComponent();
                }

                rowBuilder.OpenComponent<MudText>(16);
                rowBuilder.AddComponentParameter(17, "Typo", Typo.body2);
                rowBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(19, Label)));
                rowBuilder.CloseComponent();

                rowBuilder.OpenComponent<HotkeyText>(21);
                rowBuilder.AddComponentParameter(22, "Placeholder", true);
                rowBuilder.CloseComponent();

                // Both branches give the same four slots: state icon, label, HotkeyText
                // placeholder, then this blank icon.
                rowBuilder.OpenComponent<MudIcon>(24);
                rowBuilder.AddComponentParameter(25, "Icon", EmptyIcon);
                rowBuilder.AddComponentParameter(26, "Size", Size.Small);
                rowBuilder.CloseComponent();
            }));
            itemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
