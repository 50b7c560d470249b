using System.Threading;

using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary;
using BelraVex.Atlas.AtlasUILibrary.Interfaces;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;

using Newtonsoft.Json;

namespace BelraVex.Atlas.BlazorViewer.Classes;

public partial class DesktopUserSettings : IUserSettings
{
    public static IUserSettings Create()
    {
        var settings = new DesktopUserSettings()
        {
            Language = AtlasUtils.IsRuCulture(Thread.CurrentThread.CurrentUICulture)
                ? AppLanguageType.Russian
                : AppLanguageType.English,
        };
        settings.ResetGridSelections();
        return settings;
    }
    
    [JsonProperty(PropertyName = "name")]
    public string? UserName
    {
        get => userName;
        set
        {
            var resultName = UIUtils.ValidateUserName(value);
            userName = resultName.Substring(0, Math.Min(30, resultName.Length));
        }
    }

    [JsonProperty(PropertyName = "base-path")]
    public string? BasePath
    {
        get => basePath;
        set
        {
            if (value is null)
            {
                basePath = value;
                return;
            }

            var resultValue = value.Trim();
            basePath = resultValue.Substring(0, Math.Min(1000, resultValue.Length));
        }
    }
    
    [JsonProperty(PropertyName = "source-tree-root")]
    public string? SourceTreeRoot
    {
        get => sourceTreeRoot;
        set
        {
            if (value is null)
            {
                sourceTreeRoot = value;
                return;
            }

            var resultValue = value.Trim();
            sourceTreeRoot = resultValue.Substring(0, Math.Min(1000, resultValue.Length));
        }
    }

    public void ResetGridSelections()
    {
        GridStatus = WarningStatusType.Active;
        GridCategory = GridCategoryType.General;
        GridSeverityTypes =
        [
            WarningSeverityType.High,
            WarningSeverityType.Medium,
            WarningSeverityType.Low
        ];
    }
}
