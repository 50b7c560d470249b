/*
 * Dialog component code that receives its MudBlazor dialog instance by cascade and injects the
 * localization provider.
 */
using Microsoft.AspNetCore.Components;

using MudBlazor;

using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Components;


public partial class GRPFileDialog : ComponentBase
{
    [CascadingParameter] public IMudDialogInstance Dialog { get; set; }
    [Inject] AtlasLocalizationProvider localizer { get; set; }
}
