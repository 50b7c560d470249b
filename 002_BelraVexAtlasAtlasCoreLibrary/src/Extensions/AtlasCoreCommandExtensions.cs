/*
 * Gives callers table access and error capture for database work. GetTable reaches the linq2db
 * table through the context's IDataContext interface. GetQueryable adds an optional filter on top
 * of that table. The two HandleCommand overloads run a delegate and return any thrown exception as
 * a value instead of letting it propagate.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LinqToDB;
using LinqToDB.Common;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Extensions;

public static class AtlasCoreCommandExtensions
{
    /// <summary>
    /// Получение таблицы для Select, Update, Insert, Delete.
    /// Для select нужно использовать <see cref="GetQueryable{TEntity}" />
    /// </summary>
    public static ITable<TEntity> GetTable<TEntity>(this DbContext context)
        where TEntity: class, IDbIdEntity
    {
        return (context as IDataContext).GetTable<TEntity>();
    }

    /// <summary>
    /// Позволяет использовать выражения для фильтрации. 
    /// </summary>
    public static IQueryable<TEntity> GetQueryable<TEntity>(this DbContext context,
                                                            Expression<Func<TEntity, bool>> where = null)
        where TEntity : class, IDbIdEntity
    {
        var query = context.GetTable<TEntity>().AsQueryable();
        // A null filter returns the whole table; the filter is an expression tree, so linq2db
        // turns it into SQL rather than running it in memory.
        if (where != null) query = query.Where(where);
        return query;
    }

    public static async Task<Exception?> HandleCommand(Func<Task> asyncFunc)
    {
        try
        {
            await asyncFunc();
            return null;
        }
        catch (OperationCanceledException e)
        {
            // Cancellation is returned unchanged so callers can tell it apart from real failures,
            // which are wrapped in DbException built from the full exception text.
            return e;
        }
        catch (Exception e)
        {
            return new DbException(e.ToString());
        }
    }

    public static async Task<(T? result, Exception? exception)> HandleCommand<T>(Func<Task<T>> asyncFunc)
    {
        // On any exception, result is still default(T), so the tuple pairs that default with the
        // exception.
        var result = default(T);
        try
        {
            result = await asyncFunc();
            return (result, null);
        }
        catch (OperationCanceledException e)
        {
            return (result, e);
        }
        catch (Exception e)
        {
            return (result, new DbException(e.ToString()));
        }
    }
}
