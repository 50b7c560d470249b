/*
 * Component whose only input is a child content fragment.
 */
using Microsoft.AspNetCore.Components;

namespace BelraVex.Atlas.AtlasUILibrary.Components;


public partial class EmptyContainer : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }
}
