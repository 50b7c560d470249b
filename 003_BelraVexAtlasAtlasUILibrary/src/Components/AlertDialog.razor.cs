/*
 * Code-behind for a MudBlazor dialog that shows a message with an optional title and one button,
 * closing itself through the cascaded dialog instance.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Components;

public partial class AlertDialog : ComponentBase {
  [CascadingParameter] IMudDialogInstance MudDialog { get; set; }
  [Parameter] public string Text { get; set; }
  [Parameter] public RenderFragment TextFragment { get; set; }
  [Parameter] public string Title { get; set; }
  [Parameter] public string OkButton { get; set; }

  /// <summary>
  /// Null and empty strings both count as no title.
  /// </summary>
  bool HasTitle => !string.IsNullOrEmpty(Title);

  void OnClickClose() {
    MudDialog.Close();
  }
  [Inject] AtlasLocalizationProvider localizer { get; set; }
}
