/*
 * Loads and saves DesktopUserSettings as a JSON file in the user's roaming application data folder
 * and passes the save interval to the shared base manager. Any read or parse failure gives null
 * instead of an exception. Saving writes a temporary file and then moves it over the real one.
 */
#nullable enable

using BelraVex.Atlas.AtlasUILibrary;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.BlazorViewer.Classes;
using BelraVex.Atlas.AtlasCoreLibrary;

using static BelraVex.Atlas.AtlasUILibrary.Services.UserSettingsManagerBase<BelraVex.Atlas.BlazorViewer.Classes.DesktopUserSettings>;

using Path = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;
using Environment = System.Environment;

using Newtonsoft.Json;
using BelraVex.Atlas.AtlasUILibrary.Interfaces;

namespace BelraVex.Atlas.BlazorViewer.Services;

public class DesktopUserSettingsManager : UserSettingsManagerBase<DesktopUserSettings>, IDisposable
{
    public DesktopUserSettingsManager()
    {
        // The path is built and normalized once, and both load and save use it.
        SettingsFilePath = AtlasUtils.NormalizePath(
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "EVBENOR-Studio LLC/Atlas",
                UIConsts.UserSettingsFileName)
        );
    }
    
    protected override double SaveInterval => 100;

    protected override Task<DesktopUserSettings?> LoadSettings()
    {
        if (File.Exists(SettingsFilePath))
        {
            try
            {
                var text = File.ReadAllText(SettingsFilePath);

                // A missing, empty or "{}" file and any exception all give null, so callers get
                // the same result for missing and unreadable settings.
                if (string.IsNullOrEmpty(text) || text.Equals("{}"))
                    return Task.FromResult<DesktopUserSettings?>(null);

                return Task.FromResult(JsonConvert.DeserializeObject<DesktopUserSettings>(text));
            }
            catch { }
        }

        return Task.FromResult<DesktopUserSettings?>(null);
    }

    protected override Task SaveSettings()
    {
        try
        {
            // The settings are serialized before any file work starts, so a serialization error
            // leaves the existing file untouched.
            var settingsText = ((IUserSettings)Settings).Serialize();

            // The folder is created only when the settings file is missing; CreateDirectory does
            // nothing if the folder already exists.
            if (!File.Exists(SettingsFilePath))
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFilePath)!);

            // Writing to ".tmp" first and then moving it over the target with overwrite enabled
            // means an interrupted write leaves the earlier settings file intact.
            File.WriteAllText(SettingsFilePath + ".tmp", settingsText);
            File.Move(SettingsFilePath + ".tmp", SettingsFilePath, true);
        }
        catch { }

        return Task.CompletedTask;
    }

    void IDisposable.Dispose()
    {
        base.Dispose();
    }
}
