global using Microsoft.AspNetCore.Components.Forms;
global using Microsoft.AspNetCore.Components.Routing;
global using Microsoft.AspNetCore.Components.Web;
global using Microsoft.AspNetCore.Components.Web.Virtualization;
global using Microsoft.AspNetCore.Components.Sections;
global using Microsoft.AspNetCore.Components;
global using Microsoft.Extensions.Localization;
global using Microsoft.JSInterop;
global using MudBlazor;
global using MudBlazor.Services;
global using BelraVex.Atlas.AtlasUILibrary.Services;
global using BelraVex.Atlas.AtlasUILibrary.Services.Http;
global using BelraVex.Atlas.AtlasUILibrary.Extensions;

namespace BelraVex.Atlas.AtlasUILibrary;

public class _Imports {
  protected void Execute() {
  }
}
