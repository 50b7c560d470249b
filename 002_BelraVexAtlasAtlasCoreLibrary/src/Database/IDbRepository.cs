/*
 * Declares a generic async repository contract for entities with a string Id. Each operation acts
 * on the DbContext it is given and takes a cancellation token. Errors are returned as values, not
 * thrown: reads return a list-and-exception tuple, and writes return only a nullable Exception.
 */
using System.Linq.Expressions;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database;

public interface IDbRepository<TEntity> where TEntity : class, IDbIdEntity
{
    Task<(List<TEntity>? result, Exception? exception)> GetAll(DbContext context, CancellationToken token = default);
    Task<(List<TEntity>? result, Exception? exception)> GetWhere(DbContext context, 
        Expression<Func<TEntity, bool>> where, CancellationToken token = default);

    Task<Exception?> Insert(DbContext context, TEntity entity, CancellationToken token = default);

    /// <summary>
    /// The token comes before the params sequence, so callers can pass the entities as a list or as
    /// separate arguments; elements are typed nullable.
    /// </summary>
    Task<Exception?> InsertMany(DbContext context,
        CancellationToken token = default, params IEnumerable<TEntity?> entities);

    Task<Exception?> Delete(DbContext context, TEntity? entity, CancellationToken token = default);

    Task<Exception?> DeleteMany(DbContext context, CancellationToken token = default,
        params IEnumerable<TEntity?> entities);

    Task<Exception?> DeleteWhere(DbContext context,
        Expression<Func<TEntity, bool>> where, CancellationToken token = default);

    Task<Exception?> DeleteAll(DbContext context, CancellationToken token = default);
}
