/*
 * Declares asynchronous operations that write and read warnings, comments and user actions through
 * a DbContext, with signatures that report failure as a returned Exception instead of throwing.
 * Only LoadActionsPage has a default body. It first looks up warning codes that match the search
 * text. It then counts and pages the WarningAction table, using a filter that the caller builds
 * from those matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using LinqToDB.Async;
using LinqToDB;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;

namespace BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;

public interface IDbAtlasMapAsyncService
{
    #region insert update warnings

    /// <summary>
    /// Добавление предупреждения в карту
    /// </summary>
    public Task<Exception?> UpdateWarningsAsync(DbContext context,
        IEnumerable<AtlasWarning> warnings, CancellationToken token = default);

    /// <summary>
    /// Добавление предупреждений SAST в карту
    /// </summary>
    public Task<Exception?> UpdateWarningsSASTAsync(DbContext context,
        IEnumerable<AtlasWarning> warnings, CancellationToken token = default);

    #endregion

    #region read

    /// <summary>
    /// Загрузка всех предупреждений
    /// </summary>
    public Task<(List<AtlasWarning> warnings, Exception? e)> LoadWarningsAsync(DbContext context,
                                                                               bool loadActions = false,
                                                                               CancellationToken token = default);

    /// <summary>
    /// Загрузка предупреждений для обновления
    /// </summary>
    public Task<(Dictionary<int, AtlasDbWarningDto> warnings, Exception? e)> LoadActualWarnings(DbContext context,
        IEnumerable<int> ids, CancellationToken token = default);

    /// <summary>
    /// Загрузка комментариев предупреждений для обновления
    /// </summary>
    public Task<(CommentsDictionary comments, Exception? e)> LoadActualComments(DbContext context,
        IEnumerable<string> warningIds, CancellationToken token = default);

    /// <summary>
    /// Вывод предупреждения по его ID
    /// </summary>
    public Task<(AtlasDbWarningDto warning, Exception? e)> LoadActualWarning(DbContext context, string warningId, CancellationToken token = default);

    /// <summary>
    /// Загрузка действий пользователя
    /// </summary>
    public async Task<(List<WarningAction> actions, int totalCount, Exception? e)> LoadActionsPage(DbContext context,
        int pageSize, int pageNumber, string searchString, Func<IReadOnlyList<string>, Expression<Func<WarningAction, bool>>> where = null, CancellationToken token = default)
    {
        // Both this text and Code in the query are lowercased, so the match ignores case; a null
        // search becomes empty and skips the warning lookup.
        searchString = searchString?.ToLower() ?? string.Empty;
        var totalCount = 0;
        var actions = new List<WarningAction>();

        // The lambda fills totalCount and actions through the closure, and HandleCommand catches
        // anything it throws.
        var exc = await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            var warningIds = new List<string>();
            // Collects ids of warnings whose code contains the search text, e.g. search "v3"
            // matches code "V3001".
            if (!string.IsNullOrWhiteSpace(searchString))
                warningIds = await context.GetTable<AtlasDbWarning>()
                    .Where(w => w.Code.ToLower().Contains(searchString))
                    .Select(w=> w.Id).ToListAsync();

            IQueryable<WarningAction> query = context.GetTable<WarningAction>();
            if (where != null)
                query = query.Where(where(warningIds));
            // Counting before Skip/Take gives the total across all pages of the filtered set.
            totalCount = await query.CountAsync(token);
            // Pages are 1-based and newest first, e.g. pageSize 20 and pageNumber 3 skip 40
            // actions and take the next 20.
            actions.AddRange(await query.OrderByDescending(a => a.Date)
                .Skip(pageSize * (pageNumber - 1)).Take(pageSize).ToListAsync(token));
        });

        // On failure any partly filled list is dropped and an empty list with count 0 goes back
        // with the exception.
        return exc is null
            ? (actions, totalCount, exc)
            : ([], 0, exc);
    }

    #endregion
}
