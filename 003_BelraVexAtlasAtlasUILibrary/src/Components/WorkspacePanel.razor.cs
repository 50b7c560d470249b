using Microsoft.AspNetCore.Components;
using MudBlazor;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Components
{
    public partial class WorkspacePanel<TWarningsHelper> : ComponentBase, IDisposable where TWarningsHelper : WarningsHelperBase
    {

    }
}
