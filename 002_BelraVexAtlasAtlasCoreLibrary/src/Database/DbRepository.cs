/*
 * Provides generic data access for any entity with an Id, over a DbContext that the caller
 * supplies and keeps ownership of. Every operation runs inside
 * AtlasCoreCommandExtensions.HandleCommand and returns its outcome as an Exception? value, paired
 * with a list for the reads. The single-entity Insert and Delete pass their entity into the params
 * collection of InsertMany and DeleteMany, so each write follows one code path. Rows are inserted
 * by bulk copy and deleted through translated filters.
 */
using System.Linq.Expressions;

using LinqToDB.Async;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;

using BelraVex.Atlas.AtlasCoreLibrary.Database.Configs;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database;

public class DbRepository<TEntity> : IDbRepository<TEntity>
    where TEntity : class, IDbIdEntity
{
    /// <summary>
    /// Returns every row of the entity's table, read with the supplied cancellation token.
    /// </summary>
    public async Task<(List<TEntity>, Exception?)> GetAll(DbContext context,
        CancellationToken token = default)
    {
        return await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            return await context.GetQueryable<TEntity>()
                .ToListAsync(token);
        });
    }

    /// <summary>
    /// The predicate is an expression tree, so it must be something linq2db can translate to SQL.
    /// </summary>
    public async Task<(List<TEntity>, Exception?)> GetWhere(DbContext context,
        Expression<Func<TEntity, bool>> where,
        CancellationToken token = default)
    {
        return await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            return await context.GetQueryable(where)
                .ToListAsync(token);
        });
    }

    public async Task<Exception?> Insert(DbContext context, TEntity entity,
        CancellationToken token = default)
    {
        // The single entity binds to the params collection, making this a one-element bulk copy.
        return await InsertMany(context, token, entity);
    }

    public async Task<Exception?> InsertMany(DbContext context, CancellationToken token = default,
        params IEnumerable<TEntity> entities)
    {
        return await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            // Bulk copy writes the given objects as they are.
            await context.GetTable<TEntity>()
                .BulkCopyAsync(entities, token);
        });
    }

    public async Task<Exception?> Delete(DbContext context, TEntity entity,
        CancellationToken token = default)
    {
        return await DeleteMany(context, token, entity);
    }

    /// <summary>
    /// Deletes by Id only, so other field values on the passed entities have no effect on which
    /// rows are removed.
    /// </summary>
    public async Task<Exception?> DeleteMany(DbContext context, CancellationToken token = default,
        params IEnumerable<TEntity> entities)
    {
        // The projection is deferred and is enumerated when the delete query is translated into an
        // IN filter over these Ids.
        var ids = entities.Select(e => e.Id);
        return await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            await context.GetTable<TEntity>()
                .Where(e => ids.Contains(e.Id))
                .DeleteAsync(token);
        });
    }

    public async Task<Exception?> DeleteWhere(DbContext context,
        Expression<Func<TEntity, bool>> where, CancellationToken token = default)
    {
        return await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            await context.GetTable<TEntity>()
                .Where(where)
                .DeleteAsync(token);
        });
    }

    /// <summary>
    /// Applies no filter, so every row of the table is removed.
    /// </summary>
    public async Task<Exception?> DeleteAll(DbContext context, CancellationToken token = default)
    {
        return await AtlasCoreCommandExtensions.HandleCommand(async () =>
        {
            await context.GetTable<TEntity>()
                .DeleteAsync(token);
        });
    }
}
