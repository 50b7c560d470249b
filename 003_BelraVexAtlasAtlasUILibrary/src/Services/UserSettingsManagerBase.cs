/*
 * Base for loading and saving user settings with debounced saving. SaveUserSettings restarts a
 * one-shot timer, so a burst of calls leads to a single SaveSettings after SaveInterval ms of
 * quiet. The force methods save at once, but only while a save is pending. Subclasses supply
 * LoadSettings, SaveSettings and SettingsFilePath.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using BelraVex.Atlas.AtlasUILibrary.Interfaces;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public abstract class UserSettingsManagerBase<TSettings> : IDisposable where TSettings : class, IUserSettings
{
    public TSettings Settings { get; protected set; }

    public string SettingsFilePath { get; protected set; }

    /// <summary>
    /// This is read in the base constructor, before any derived constructor runs, so an override
    /// must not depend on fields set by a derived constructor.
    /// </summary>
    protected virtual double SaveInterval => UIConsts.UserSettingsSavingDelayMs;

    protected readonly System.Timers.Timer _userSettingsSavingTimer;

    public UserSettingsManagerBase()
    {
        _userSettingsSavingTimer = new System.Timers.Timer(SaveInterval);
        _userSettingsSavingTimer.Elapsed += OnUserSettingsSaving;
        _userSettingsSavingTimer.AutoReset = false;
    }
    
    /// <summary>
    /// Returns true when settings were loaded or when no file exists yet. Returns false when the
    /// file exists but loading gave null. In both of those other cases, defaults from
    /// TSettings.Create are used.
    /// </summary>
    public async Task<bool> Init()
    {
        Settings = await LoadSettings();
        var read = Settings is not null || !File.Exists(SettingsFilePath);
        Settings ??= (TSettings)TSettings.Create();

        return read;
    }

    protected abstract Task<TSettings> LoadSettings();

    protected abstract Task SaveSettings();

    public void SaveUserSettings()
    {
        _userSettingsSavingTimer.Stop();
        _userSettingsSavingTimer.Start();
    }

    /// <summary>
    /// The handler is async void, so this returns before the save finishes. Use
    /// SaveUserSettingsForceAsync to await the save.
    /// </summary>
    public void SaveUserSettingsForce()
    {
        if (_userSettingsSavingTimer.Enabled)
        {
            OnUserSettingsSaving(this, EventArgs.Empty);
        }
    }

    public async Task SaveUserSettingsForceAsync()
    {
        if (_userSettingsSavingTimer.Enabled)
        {
            _userSettingsSavingTimer.Stop();
            await SaveSettings();
        }
    }

    protected async void OnUserSettingsSaving(object sender, EventArgs a)
    {
        _userSettingsSavingTimer.Stop();
        await SaveSettings();
    }

    public void Dispose()
    {
        _userSettingsSavingTimer.Elapsed -= OnUserSettingsSaving;
        _userSettingsSavingTimer.Dispose();
    }
}
