/*
 * Saves, loads and updates map files, which are database files holding an app-data mode record,
 * warnings and, unless the mode is WarningsOnly, workspace items with file contents. It also reads
 * source files either from that stored workspace or from disk. Save and Update write inside one
 * transaction and commit at the end. Load can first migrate the file's schema, then reads every
 * part before changing the workspace, report-state and warning containers. Every method opens and
 * disposes its own DbContext on the given path. Failures come back as returned Exception values,
 * not thrown ones, except for invalid-argument checks.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Classes.EventArguments;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Components;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using System.Text;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

/// <summary>
/// Holds only injected collaborators in readonly fields; per-file state lives in the containers
/// passed to each call, so one instance serves any map file.
/// </summary>
public class PVSMapManager
{
    private readonly AtlasSnackbar _snackbar;
    private readonly AtlasDialogService _dialogService;
    private readonly LocalOSProvider _osProvider;
    private readonly IDbAtlasMapService _dbAtlasMapService;
    private readonly IDbAtlasMapAsyncService _dbAtlasMapAsyncService;
    private readonly PVSMapMigrator _migrator;
    private readonly AtlasLocalizationProvider _localizer;

    public PVSMapManager(IDbAtlasMapService dbAtlasMapService, IDbAtlasMapAsyncService dbAtlasMapAsyncService,
        LocalOSProvider osProvider, AtlasSnackbar snackbar, AtlasLocalizationProvider localizer, AtlasDialogService dialogService, 
        PVSMapMigrator migrator)
    {
        _snackbar = snackbar;
        _dialogService = dialogService;
        _migrator = migrator;
        _osProvider = osProvider;
        _dbAtlasMapService = dbAtlasMapService;
        _dbAtlasMapAsyncService = dbAtlasMapAsyncService;
        _localizer = localizer;
    }

    /// <summary>
    /// Returns null on success or the first failure as an exception; only AppDataMode.None throws.
    /// Workspace items are written only when the mode is not WarningsOnly and items are supplied.
    /// </summary>
    public async Task<Exception?> Save(IReportStateContainer reportStateContainer,
        WarningsManager warningManager, AppDataMode mode, string filePath, string workspaceRootPath = "",
        IEnumerable<WorkspaceViewItem>? workspaceItems = null, LoadingCircleParameters? loadingParameters = null, CancellationToken token = default)
    {
        if (mode.Equals(AppDataMode.None))
            throw new ArgumentException(mode.ToString());

        // The target is removed first so the map is always built in a fresh file; if deletion
        // reports failure, the save stops before any database is opened.
        if (!UIUtils.DeleteFileIfExists(filePath))
            return new AtlasError(string.Format(_localizer.Saving_CantDeleteFile, _localizer.EVBENOR_Studio_Map));

        await using var context = DbContext.Create(filePath, writeMode: false);
        if (context is null)
            return new AtlasError(string.Format(_localizer.EVBENORMap_Saving_DbCannotInitialized, _localizer.EVBENOR_Studio_Map));

        // The meta, warnings and workspace writes all go through this transaction, so any early
        // return below leaves it uncommitted.
        await using var transaction = await context.BeginTransactionAsync();

        Exception? exception = await _dbAtlasMapService.SaveAppDataMeta(context, new AppDataMeta
        { Mode = mode }, token);
        if (exception != null)
            return exception;

        // Warnings are optional; with a null set the map holds only the mode record and possibly
        // the workspace.
        if (warningManager.Warnings != null)
        {
            exception = await _dbAtlasMapService.SaveWarnings(context, warningManager.Warnings, reportStateContainer.GetCurrentSourceTreeRoot(),
                workspaceRootPath, reportStateContainer.GetCurrentBasePath(), token);
            if (exception != null)
                return exception;
        }

        if (mode != AppDataMode.WarningsOnly && workspaceItems is not null)
        {
            exception = await _dbAtlasMapService.SaveWorkspace(context, workspaceItems, workspaceRootPath, true, token);
            if (exception is not null)
                return exception;
        }

        // Past this point the user can no longer cancel; after the 10 ms delay the token is
        // checked one last time before committing.
        loadingParameters?.DisableCancelButton();

        await Task.Delay(10);
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        try
        {
            // Only a cancellation during commit is turned into a return value; any other exception
            // from the commit propagates to the caller.
            await transaction.CommitTransactionAsync(token);
        }
        catch (OperationCanceledException ex)
        {
            return ex;
        }

        // Warning states are changed only after a successful commit, so a failed or cancelled save
        // leaves them as they were.
        if (warningManager.Warnings is not null)
            warningManager.Warnings.SetWarningsStateAfterSaving();

        _snackbar.AddSuccessSnack(string.Format(_localizer.EVBENORMap_Saving_Snack_Successful, _localizer.EVBENOR_Studio_Map));

        return null;
    }

    /// <summary>
    /// A result of (false, null) means the user closed the migration dialog without an error. No
    /// container is changed unless every read succeeds and the token was not cancelled.
    /// </summary>
    public async Task<(bool WasLoaded, Exception? Exception)> Load(IWorkspaceContainer workspaceContainer, IReportStateContainer reportStateContainer,
        WarningsManager warningManager, string filePath, bool bySettings = false, int? filterWarningID = null,
        MigrationOption migrationOption = MigrationOption.AskMigrate,
        string reportDisplayName = "", LoadingCircleParameters? loadingParameters = null, CancellationToken token = default)
    {
        if (!File.Exists(filePath))
            return (false, new AtlasError(string.Format(_localizer.EVBENORMap_Loading_FileNotFound, _localizer.EVBENOR_Studio_Map)));

        #region migrations

        // With NoMigrate the schema version is not checked at all and the file is opened as it is.
        if (!migrationOption.Equals(MigrationOption.NoMigrate))
        {
            var (dbSchemaVersion, pendingMigrations) = await _migrator.GetPendingMigrations(filePath);

            if (dbSchemaVersion > AtlasConsts.AppInternalVersion) // Версия базы данных отчёта новее, чем поддерживает Atlas.
                return (false, new AtlasError(string.Format(_localizer.EVBENORMap_Loading_ApplyMigrationsError_NewestVersion, _localizer.EVBENOR_Studio_Map)));

            if (pendingMigrations.Count > 0) // Требуется миграция
            {
                // AutoMigrate applies migrations without asking; the loading text is kept in
                // loadingTextBuf so it can be restored once they succeed.
                if (migrationOption.Equals(MigrationOption.AutoMigrate))
                {
                    var loadingTextBuf = loadingParameters?.Text;
                    loadingParameters?.ChangeText(string.Format(_localizer.EVBENORMap_Migration_ActionInfo, _localizer.EVBENOR_Studio_Map));
                    loadingParameters?.DisableCancelButton();

                    if (await _migrator.ApplyPendingMigrations(filePath, pendingMigrations) != null)
                        return (false, new AtlasError(string.Format(_localizer.EVBENORMap_Loading_ApplyMigrationsError, _localizer.EVBENOR_Studio_Map)));

                    loadingParameters?.EnableCancelButton();
                    loadingParameters?.ChangeText(loadingTextBuf);
                }
                else
                {
                    // The dialog runs the migrations through OnSubmitFunc, which yields true when
                    // ApplyPendingMigrations returns null, and hands that bool back as Data.
                    var dialogResult = await _dialogService.Request<PVSMapMigrateDialog>(
                        new DialogParameters<PVSMapMigrateDialog>
                        {
                            { x => x.OnSubmitFunc, async () => await _migrator.ApplyPendingMigrations(filePath, pendingMigrations) is null }
                        });
                    // A cancelled dialog, or Data that is not a bool, counts as the user declining
                    // and returns no error.
                    if (dialogResult.Canceled || dialogResult.Data is not bool migrationsApplied)
                        return (false, null);
                    if (!migrationsApplied)
                        return (false, new AtlasError(string.Format(_localizer.EVBENORMap_Loading_ApplyMigrationsError, _localizer.EVBENOR_Studio_Map)));
                }
            }
        }
        #endregion

        // Opened only after migrations so it reads the migrated schema.
        await using var context = DbContext.Create(filePath, writeMode: true);
        if (context is null)
            return (false, new AtlasError(string.Format(_localizer.EVBENORMap_Loading_DbCannotInitialized, _localizer.EVBENOR_Studio_Map)));

        Exception? exception;

        (AppDataMeta? appDataMeta, exception) = await _dbAtlasMapService.LoadAppDataMeta(context, token);
        if (exception != null)
            return (false, exception);
        // A file without a mode record is reported as not initialised rather than loaded with
        // defaults.
        if (appDataMeta is null)
            return (false, new AtlasError(string.Format(_localizer.EVBENORMap_Loading_DbCannotInitialized, _localizer.EVBENOR_Studio_Map)));


        (var warnings, exception) = await _dbAtlasMapAsyncService.LoadWarningsAsync(context, loadActions: false, token);

        if (exception != null)
            return (false, exception);

        // Stays null for WarningsOnly maps and is passed on as null to ChangeWorkspaceItems.
        List<WorkspaceViewItem>? newWorkspaceItems = null;
        if (appDataMeta.Mode != AppDataMode.WarningsOnly)
        {
            (newWorkspaceItems, exception) = await _dbAtlasMapService.LoadWorkspace<WorkspaceViewItem>(context, token);
            if (exception != null)
                return (false, exception);
        }

        loadingParameters?.DisableCancelButton();
        await Task.Delay(10);
        if (token.IsCancellationRequested)
            return (false, new OperationCanceledException());

        // The containers are updated in this order: mode first, then workspace items, then
        // warnings.
        reportStateContainer.ChangeAppDataMode(appDataMeta.Mode);

        workspaceContainer.ChangeWorkspaceItems(newWorkspaceItems);

        // The map's path is recorded as the warnings' source, together with the display name and
        // optional filter ID.
        warningManager.ReplaceWarnings(new WarningsLoadingArgs
        {
            Warnings = warnings,
            BySettings = bySettings,
            SourcePath = filePath,
            SourceDisplayName = reportDisplayName,
            FilterWarningID = filterWarningID
        });

        _snackbar.AddSuccessSnack(string.Format(_localizer.EVBENORMap_Loading_Snack_Successful, _localizer.EVBENOR_Studio_Map));

        return (true, null);
    }

    /// <summary>
    /// A null or empty set returns null without touching the file. The changes go to the loaded
    /// map's path in one transaction; calling it with no map loaded throws.
    /// </summary>
    public async Task<Exception?> Update(IReportStateContainer reportStateContainer,
        IEnumerable<AtlasWarning> warningsToUpdate, LoadingCircleParameters? loadingParameters = null, CancellationToken token = default)
    {
        if (warningsToUpdate is null || !warningsToUpdate.Any())
            return null;

        if (!reportStateContainer.IsPVSMapLoaded)
            throw new ArgumentException(reportStateContainer.AppDataMode.ToString());

        string pathBuf = reportStateContainer.PVSReportFilePath;
        if (!File.Exists(pathBuf))
            return new AtlasError(string.Format(_localizer.EVBENORMap_Updating_FileNotFound, _localizer.EVBENOR_Studio_Map));

        await using var context = DbContext.Create(pathBuf, writeMode: false);
        if (context is null)
            return new AtlasError(string.Format(_localizer.EVBENORMap_Updating_DbCannotInitialized, _localizer.EVBENOR_Studio_Map));

        await using var transaction = await context.BeginTransactionAsync();

        Exception? exception = await _dbAtlasMapAsyncService.UpdateWarningsAsync(context, warningsToUpdate, token: token);
        if (exception != null)
            return exception;

        loadingParameters?.DisableCancelButton();
        await Task.Delay(10);
        if (token.IsCancellationRequested)
            return new OperationCanceledException();

        // The commit is not given the token, so once the check above passes it runs to completion.
        await transaction.CommitTransactionAsync();

        return null;
    }
    /// <summary>
    /// Reloads one warning by its DbId and merges the stored values into the given object in place.
    /// If no row is found it returns null and leaves the warning unchanged.
    /// </summary>
    public async Task<Exception?> RefreshWarning(IReportStateContainer reportStateContainer, AtlasWarning warning, CancellationToken token = default)
    {
        await using var context = DbContext.Create(reportStateContainer.PVSReportFilePath, writeMode: true);
        if (context is null)
            return new AtlasError(string.Format(_localizer.EVBENORMap_Loading_DbCannotInitialized, _localizer.EVBENOR_Studio_Map));

        (AtlasDbWarningDto? warningDto, Exception? exception) = await _dbAtlasMapAsyncService.LoadActualWarning(context, warning.DbId, token);
        if (exception is not null)
            return exception;

        if (warningDto is null)
            return null;

        warningDto.MergeInto(warning);
        return null;
    }
    /// <summary>
    /// Two sources: with no map loaded, comments come from the warnings' in-memory actions;
    /// otherwise from the map file. The reason only fills the error message.
    /// </summary>
    public async ValueTask<(CommentsDictionary? Comments, Exception? Exception)> GetWarningComments(IReportStateContainer reportStateContainer,
        IEnumerable<AtlasWarning> warnings, string reason, CancellationToken token = default)
    {
        if (!reportStateContainer.IsPVSMapLoaded)
        {
            // Keeps WarningCommentAction entries with a non-null DbWarningId that are not Deleted,
            // grouped by that ID. Example: a comment on "7", a deleted comment on "7" and a
            // comment with no ID give { "7": [the first comment] }.
            return (new CommentsDictionary(warnings.SelectMany(w => w.Actions).Where(a => a.DbWarningId != null && a is WarningCommentAction && !a.State.Equals(EntityStateType.Deleted))
                .GroupBy(a => a.DbWarningId!).ToDictionary(a => a.Key, a => a.Cast<WarningCommentAction>().ToList())), null);
        }
        else
        {
            using var context = DbContext.Create(reportStateContainer.PVSReportFilePath, writeMode: true);
            if (context is null)
                return (new(), new AtlasError(string.Format(_localizer.EVBENORMap_Saving_DbCannotInitialized, reason)));

            return await _dbAtlasMapAsyncService.LoadActualComments(context, warnings.Select(w => w.DbId), token);
        }
    }

    /// <summary>
    /// When the mode has a workspace and a map path is set, content comes only from the stored
    /// workspace, and any miss gives a not-found error with no disk fallback. Otherwise the file is
    /// read from disk. Stored content may be null.
    /// </summary>
    public async Task<(byte[]? Content, Exception? Exception)> GetFileBytes(IWorkspaceContainer workspaceContainer,
        IReportStateContainer reportStateContainer, string filePath, CancellationToken token = default)
    {
        if (reportStateContainer.AppDataMode.HasWorkspace() && !string.IsNullOrEmpty(reportStateContainer.PVSReportFilePath))
        {
            using var context = DbContext.Create(reportStateContainer.PVSReportFilePath, writeMode: true);
            if (context is not null)
            {
                var workspaceFileItem = workspaceContainer.FindFileInWorkspace(workspaceContainer.WorkspaceItems, filePath);

                if (workspaceFileItem is not null && !string.IsNullOrEmpty(workspaceFileItem.DbId))
                {
                    (var workspaceItemFile, var exception) = await _dbAtlasMapService.LoadWorkspaceFile(context, workspaceFileItem.DbId, token);
                    if (exception is not null)
                        return (null, exception);
                    if (workspaceItemFile is not null)
                        return (workspaceItemFile.Content, null);
                }
            }
            return (null, new AtlasError(string.Format(_localizer.EVBENORMap_FileReading_Snack_FileNotFound, Path.GetFileName(filePath), _localizer.EVBENOR_Studio_Map)));
        }

        var bytes = await _osProvider.ReadFileBytes(filePath, token);
        return (bytes, null);
    }

    /// <summary>
    /// Uses the same routing as GetFileBytes; endLine limits only the disk read, and stored files
    /// are returned whole.
    /// </summary>
    public async Task<(List<string>? Lines, Exception? Exception)> GetFileLines(IWorkspaceContainer workspaceContainer,
        IReportStateContainer reportStateContainer, string filePath, int endLine, CancellationToken token = default)
    {
        if (reportStateContainer.AppDataMode.HasWorkspace() && !string.IsNullOrEmpty(reportStateContainer.PVSReportFilePath))
        {
            using var context = DbContext.Create(reportStateContainer.PVSReportFilePath, writeMode: true);
            if (context is not null)
            {
                var workspaceFileItem = workspaceContainer.FindFileInWorkspace(workspaceContainer.WorkspaceItems, filePath);

                if (workspaceFileItem is not null && !string.IsNullOrEmpty(workspaceFileItem.DbId))
                {
                    (var workspaceItemFile, var exception) = await _dbAtlasMapService.LoadWorkspaceFile(context, workspaceFileItem.DbId, token);
                    if (exception is not null)
                        return (null, exception);
                    if (workspaceItemFile is not null)
                    {
                        // A stored file with no content gives (null, null), not an error.
                        if (workspaceItemFile.Content is null)
                            return (null, null);
                        var text = Encoding.UTF8.GetString(workspaceItemFile.Content);
                        // Text is decoded as UTF-8 and split on CRLF, CR or LF with empty entries
                        // kept, so "a\r\nb\n" gives ["a", "b", ""]; "\r\n" is listed first so it
                        // counts as one break.
                        return (text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None).ToList(), null);
                    }
                }
            }
            return (null, new AtlasError(string.Format(_localizer.EVBENORMap_FileReading_Snack_FileNotFound, Path.GetFileName(filePath), _localizer.EVBENOR_Studio_Map)));
        }

        var lines = await _osProvider.ReadFileToLine(filePath, endLine: endLine, token);
        return (lines, null);
    }
}
