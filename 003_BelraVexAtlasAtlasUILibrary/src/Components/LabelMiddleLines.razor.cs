/*
 * Component taking a single string Label parameter.
 */
using Microsoft.AspNetCore.Components;

namespace BelraVex.Atlas.AtlasUILibrary.Components;


public partial class LabelMiddleLines : ComponentBase
{
    [Parameter]
    public string Label { get; set; }
}
