/*
 * Saves and reloads warnings and their actions through linq2db, using the DbContext passed in on
 * each call. A full update runs in stages: it deletes removed actions, inserts new ones, rewrites
 * edited comment actions, and then copies the changed warning fields. Each bulk update first fills
 * a temporary table and then runs one joined UPDATE against the real table. Every method reports
 * failure by returning an Exception value, and null means success. The load methods read all
 * warnings (optionally with their actions) or fetch the current rows for given ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Data;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Services;
public class DesktopDbAtlasAsyncService : IDbAtlasMapAsyncService
{
    private readonly IDbRepository<AtlasDbWarning> _warningAccess;
    private readonly IDbRepository<WarningAction> _warningActionAccess;
    public DesktopDbAtlasAsyncService(IDbRepository<AtlasDbWarning> warningAccess,
        IDbRepository<WarningAction> warningActionAccess)
    {
        _warningAccess = warningAccess;
        _warningActionAccess = warningActionAccess;
    }

    public async Task<Exception?> UpdateWarningsAsync(DbContext context, IEnumerable<AtlasWarning> warnings,
        CancellationToken token = default)
    {
        // An empty input counts as success, and no work is queued.
        if (!warnings.Any())
            return null;
        // Only warnings flagged with ActionsStateChanged give up actions. The list is built once,
        // so the three lazy filters below all read the same snapshot.
        var changedActions = warnings.Where(w =>
            w.ActionsStateChanged)
            .SelectMany(w => w.Actions).ToList();

        return await Task.Run(async () =>
        {
            var addedActions = changedActions.Where(a => a.State.Equals(EntityStateType.Added));
            var removedActions = changedActions.Where(a => a.State.Equals(EntityStateType.Deleted));
            // Among changed actions, only WarningCommentAction instances get updated. Changed
            // actions of any other type are dropped by OfType.
            var updatedActions = changedActions.Where(a => a.State.Equals(EntityStateType.Changed)).OfType<WarningCommentAction>();
            Exception? ex = null;
            // Each stage returns its error at once, or returns a new OperationCanceledException if
            // the token was cancelled. Later stages are then skipped, and stages already done are
            // not undone here.
            if (removedActions.Any())
            {
                ex = await _warningActionAccess.DeleteMany(context, token, removedActions);
                if (ex != null)
                    return ex;
                if (token.IsCancellationRequested)
                    return new OperationCanceledException();
            }

            if (addedActions.Any())
            {
                ex = await _warningActionAccess.InsertMany(context, token, addedActions);
                if (ex != null)
                    return ex;
                if (token.IsCancellationRequested)
                    return new OperationCanceledException();
            }

            if (updatedActions.Any())
            {
                // Only the editable comment columns plus the Id key are projected, so the
                // temporary table holds just what the join copies.
                var tempActions = updatedActions.Select(w =>
                    new {w.Id,w.Comment,w.Edited,w.EditedAt,w.EditedBy});
                ex = await AtlasCoreCommandExtensions.HandleCommand(async () =>
                {
                    // The await using drops the temporary table when the lambda ends, after the
                    // update has run.
                    await using var tempTable = await context.CreateTempTableAsync(tempActions);
                    // The inner join on Id means only rows that already exist are updated. Ids
                    // with no match are ignored.
                    await context.GetTable<WarningCommentAction>()
                        .InnerJoin(tempTable,
                            (dest, src) => dest.Id == src.Id,
                            (dest, src) => new
                            {
                                Dest = dest, Source = src
                            })
                        .Set(b => b.Dest.Comment, b => b.Source.Comment)
                        .Set(b => b.Dest.Edited, b => b.Source.Edited)
                        .Set(b => b.Dest.EditedAt, b => b.Source.EditedAt)
                        .Set(b => b.Dest.EditedBy, b => b.Source.EditedBy)
                        .UpdateAsync();
                });
                if (ex != null)
                    return ex;
                if (token.IsCancellationRequested)
                    return new OperationCanceledException();
            }

            // This warning-level update runs even when no actions changed. It covers every warning
            // in the Changed state and matches DbIdKey against the table's IdKey.
            var tempWarnings = warnings.Where(w => w.State.Equals(EntityStateType.Changed)).Select(w =>
                new {w.DbIdKey, w.Severity, w.Status, w.Favorite});
            // If no warning is in the Changed state, the method returns success and creates no
            // temporary table.
            if (!tempWarnings.Any())
                return null;
            return await AtlasCoreCommandExtensions.HandleCommand(async () =>
            {
                await using var tempTable = await context.CreateTempTableAsync(tempWarnings);
                await context.GetTable<AtlasDbWarning>()
                    .InnerJoin(tempTable,
                        (dest, src) => dest.IdKey == src.DbIdKey,
                        (dest, src) => new
                        {
                            Dest = dest, Source = src
                        })
                    .Set(b => b.Dest.Severity, b => b.Source.Severity)
                    .Set(b => b.Dest.Status, b => b.Source.Status)
                    .Set(b => b.Dest.Favorite, b => b.Source.Favorite)
                    .UpdateAsync();
            });
        });
    }

    public async Task<Exception?> UpdateWarningsSASTAsync(DbContext context, IEnumerable<AtlasWarning> warnings, CancellationToken token)
    {
        // The selection depends only on SASTStateChanged, not on State, so SAST data can be saved
        // independently of UpdateWarningsAsync.
        var warningsList = warnings
            .Where(w => w.SASTStateChanged)
            .ToList();
        if (warningsList.Count.Equals(0))
            return null;
        return await Task.Run(async () =>
        {
            return await AtlasCoreCommandExtensions.HandleCommand(async () =>
            {
                // SASTValues are serialized through SerializeOrDefault, and the result is written
                // into the SAST column.
                await using var tempTable = await context.CreateTempTableAsync(warningsList
                    .Select(w => new { w.DbIdKey, w.AnalyzerTypes, SASTValues = w.SASTValues.SerializeOrDefault() }));
                await context.GetTable<AtlasDbWarning>()
                    .InnerJoin(tempTable,
                        (dest, src) => dest.IdKey == src.DbIdKey,
                        (dest, src) => new
                        {
                            Dest = dest, Source = src
                        })
                    .Set(b => b.Dest.AnalyzerTypes, b => b.Source.AnalyzerTypes)
                    .Set(b => b.Dest.SAST, b => b.Source.SASTValues)
                    .UpdateAsync(token);
            });
        });
    }

    public async Task<(List<AtlasWarning>, Exception?)> LoadWarningsAsync(DbContext context, bool loadActions = false,
        CancellationToken token = default)
    {
        return await Task.Run(async () =>
        {
            // If reading the warnings fails, an empty list is returned together with the error,
            // never a partial result.
            var (dbWarnings, ex) = await _warningAccess.GetAll(context, token);
            if (ex != null)
                return (new List<AtlasWarning>(), ex);
            if (loadActions)
            {
                var (actions, ex2) = await _warningActionAccess.GetAll(context, token);
                if (ex2 != null)
                    return (new List<AtlasWarning>(), ex2);
                // Actions are bucketed by DbWarningId. For example, actions tagged "a", "a" and
                // "b" give two groups, so warning "a" gets two actions and warning "b" gets one.
                var grouped = actions.GroupBy(w => w.DbWarningId).ToDictionary(x => x.Key, x => x)!;
                foreach (var w in dbWarnings)
                {
                    // A warning with no matching group keeps its Actions as they are. AddRange
                    // appends to the list and does not replace it.
                    if (grouped.TryGetValue(w.Id!, out var values))
                        w.Actions.AddRange(values);
                }
            }

            // Each database warning is converted to an AtlasWarning only after its actions are
            // attached.
            return (dbWarnings.ConvertAll(s => s.ToAtlasWarning()), null);
        });
    }


    /// <summary>
    /// linq2db turns ids.Contains into an IN filter. The result is keyed by IdKey, so any requested
    /// id with no row simply has no entry.
    /// </summary>
    public async Task<(Dictionary<int, AtlasDbWarningDto>?, Exception?)> LoadActualWarnings(DbContext context, IEnumerable<int> ids, CancellationToken token)
    {
        return await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            return await context.GetTable<AtlasDbWarningDto>().Where(w => ids.Contains(w.IdKey))
                .ToDictionaryAsync(w => w.IdKey, token);
        });
    }
    
    public async Task<(CommentsDictionary, Exception?)> LoadActualComments(DbContext context, IEnumerable<string> warningIds, CancellationToken token = default)
    {
        var (result,ex) = await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            // All comment actions for the requested warning ids are loaded in one query.
            return await context.GetTable<WarningCommentAction>().Where(a => warningIds.Contains(a.DbWarningId)).ToListAsync(token);
        });
        if (ex != null)
            return (new CommentsDictionary(), ex);
        // Comments are grouped per warning id, so a warning without comments has no key. If the
        // query fails, an empty dictionary comes back with the error.
        return (new CommentsDictionary(result.GroupBy(d => d.DbWarningId)
            .ToDictionary(g => g.Key, g => g.ToList())), null);
    }

    /// <summary>
    /// A missing warning returns (null, null), which callers can tell apart from a failure, where
    /// the exception is set.
    /// </summary>
    public async Task<(AtlasDbWarningDto? warning, Exception? e)> LoadActualWarning(DbContext context, string warningId,
        CancellationToken token = default)
    {
        var (warning, ex) = await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            return await context.GetTable<AtlasDbWarningDto>().FirstOrDefaultAsync(w => w.Id == warningId, token);
        });
        if (ex != null)
            return (null, ex);
        if (warning == null)
            return (null, null);
        // Actions are loaded with a second query, and only after the warning row has been found.
        var (actions, ex2) = await _warningActionAccess.GetWhere(context, a=> a.DbWarningId == warningId, token);
        if (ex2!= null)
            return (null, ex2);
        // The loaded actions replace the DTO's Actions list rather than being added to it.
        warning.Actions = actions;
        return (warning, null);
    }
}
