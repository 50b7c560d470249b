/*
 * Saves and restores a workspace tree, the contents of its source files, warnings with their
 * actions, and one application metadata record, through repository objects that all work on a
 * DbContext supplied by the caller. SaveWorkspace flattens the tree with the two recursive
 * helpers, empties the item and file tables, inserts the items, then reads file bytes from disk in
 * size-limited batches and inserts each batch. LoadWorkspace rebuilds the hierarchy from ParentId
 * links. Public methods report failure by returning an Exception, alone or in a tuple, and stop at
 * the first non-null one. This class opens no transaction, so steps already completed stay in
 * place when a later one fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using LinqToDB;
using LinqToDB.Async;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Services;

/// <summary>
/// Keeps no per-call state besides the injected repositories and file reader, so each call depends
/// only on its arguments and the database.
/// </summary>
public class DbAtlasMapService : IDbAtlasMapService
{
    private readonly LocalOSProvider _osProvider;
    private readonly IDbRepository<AtlasDbWarning> _warningAccess;
    private readonly IDbRepository<AppDataMeta> _appDataMetaAccess;
    private readonly IDbRepository<DbWorkspaceItem> _workspaceAccess;
    private readonly IDbRepository<WarningAction> _warningActionAccess;
    private readonly IDbRepository<DbWorkspaceItemFile> _workspaceFileAccess;
    
    public DbAtlasMapService(
        IDbRepository<DbWorkspaceItem> workspaceAccess,
        IDbRepository<DbWorkspaceItemFile> workspaceFileAccess,
        IDbRepository<WarningAction> warningActionAccess,
        IDbRepository<AppDataMeta> appDataMetaAccess,
        IDbRepository<AtlasDbWarning> warningAccess,
        LocalOSProvider osProvider
        )
    {
        _osProvider = osProvider;
        _warningAccess = warningAccess;
        _workspaceAccess = workspaceAccess;
        _appDataMetaAccess = appDataMetaAccess;
        _warningActionAccess = warningActionAccess;
        _workspaceFileAccess = workspaceFileAccess;
    }

    /// <summary>
    /// Saves a workspace in batch mode
    /// </summary>
    /// <param name="context"></param>
    /// <param name="workspaceItems"></param>
    /// <param name="rootPath"></param>
    /// <param name="checkPVSExtensions"></param>
    /// <param name="token"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public async Task<Exception> SaveWorkspace<T>(DbContext context,
        IEnumerable<T> workspaceItems,
        string rootPath,
        bool checkPVSExtensions = true,
        CancellationToken token = default) where T : class, IWorkspaceItem
    {
        // The whole tree is flattened before any table is touched. The resulting list holds
        // children ahead of their parents.
        var allWorkspaceItems = GetAllWorkspaceItems(workspaceItems, rootPath, checkPVSExtensions);
        // Both tables are cleared before inserting, so each save replaces the previous workspace
        // instead of merging with it.
        var err = await _workspaceAccess.DeleteAll(context, token);
        if (err is not null)
        {
            return err;
        }

        err = await _workspaceFileAccess.DeleteAll(context, token);
        if (err is not null)
        {
            return err;
        }

        err = await _workspaceAccess.InsertMany(context, token, allWorkspaceItems);
        if (err is not null)
        {
            return err;
        }

        // Only leaf nodes with a non-empty Value carry a File, so this is the set of source files
        // to store.
        var workspaceFiles = allWorkspaceItems.Where(p => p.File is not null).Select(p => p.File).ToList();
        if (workspaceFiles.Count > 0)
        {
            // Split files into batches limited by total file size
            var batches = new List<List<DbWorkspaceItemFile>>()
            {
                new()
            };
            // currentBatch always points at the last list in batches, and currentSize is the byte
            // total of that list.
            var currentBatch = batches.Last();
            long currentSize = 0;
            
            foreach (var file in workspaceFiles)
            {
                long fileSize;
                try
                {
                    // A file whose size cannot be read is skipped here and never stored, although
                    // its workspace item was already inserted.
                    fileSize= new FileInfo(file.OriginalPath).Length;
                }
                catch (Exception)
                {
                    continue;
                }
                
                // The file that crosses the limit stays in the current batch, so a batch can
                // exceed the limit by one file. For example, with a 10 MB limit, files of 4, 4 and
                // 5 MB form one 13 MB batch. A file larger than the limit ends up alone in its
                // batch.
                currentBatch.Add(file);
                currentSize += fileSize;

                // When adding this file exceeds the size limit for the current batch, move to the next batch
                if (currentSize > AtlasConsts.PVSMapSourceCodeSavingMaxBatchSizeBytes)
                {
                    // If the last file closes a batch, an empty trailing batch is left. It still
                    // goes through the read and insert steps below.
                    batches.Add([]);
                    currentBatch = batches.Last();
                    currentSize = 0;
                }
            }

            foreach (var batch in batches)
            {
                try
                {
                    // Files within one batch are read concurrently. Because only one batch holds
                    // content at a time, memory use stays near one batch's size.
                    await Parallel.ForEachAsync(batch, token, async (file, t) =>
                    {
                        try
                        {
                            // Read the file bytes
                            file.Content = await _osProvider.ReadFileBytes(file.OriginalPath, t);
                        }
                        catch
                        {
                            // ignored
                        }
                    });
                }
                catch (Exception e)
                {
                    // Failures of the parallel loop itself end up here, such as an
                    // OperationCanceledException when the token is cancelled. Earlier batches stay
                    // saved.
                    return e;
                }

                // Save data of read batch
                err = await _workspaceFileAccess.InsertMany(context, token, batch.Where(n => n.Content is not null));
                if (err is not null)
                {
                    return err;
                }

                // Clear file content in the objects
                foreach (var file in batch)
                {
                    // Releases the bytes once they are stored, so the next batch does not pile on
                    // top of this one in memory.
                    file.Content = null;
                }
            }
        }

        return null;
    }

    public async Task<(List<T>, Exception)> LoadWorkspace<T>(DbContext context, CancellationToken token = default)
        where T : class, IWorkspaceItem
    {
        // Loads the flat item list. The tree is rebuilt in memory from the ParentId values written
        // by SaveWorkspace.
        var (items, error) = await _workspaceAccess.GetAll(context, token);
        if (error is not null)
        {
            return (null, error);
        }
        
        // Pick root nodes
        var roots = items.FindAll(n => n.ParentId is null);

        // An empty table and a table with no top-level items both yield (null, null), with no
        // error.
        if (roots.Count.Equals(0))
        {
            return (null, null);
        }
        
        // Roots are removed first, so no null ParentId reaches ToDictionary as a key. The result
        // maps each parent Id to its children.
        var parentLookup = items.Except(roots).GroupBy(i => i.ParentId).ToDictionary(g => g.Key, g => g);
        foreach (var item in items)
        {
            // Each loaded item picks up its children. An item whose ParentId matches no loaded Id
            // is attached nowhere and does not appear in the result.
            if (parentLookup.TryGetValue(item.Id, out var children))
            {
                item.Children.AddRange(children);
            }
        }
        
        // Only the roots are returned. Deeper levels can be reached through their Children lists.
        return (roots.ConvertAll(i => i.ToFileSystemNode<T>()), null);
    }

    public async Task<(DbWorkspaceItemFile, Exception)> LoadWorkspaceFile(DbContext context, string itemId, CancellationToken token = default)
    {
        // File rows share their Id with their workspace item, so the item Id is the lookup key.
        // Returns null when no row matches.
        var (files, error) = await _workspaceFileAccess.GetWhere(context, f => f.Id == itemId, token);

        return (files?.FirstOrDefault(), error);
    }

    public async Task<(List<string>, Exception)> LoadAllActionGuids(DbContext context, CancellationToken token = default)
    {
        // Fetches only the Id column of every stored action.
        return await AtlasCoreCommandExtensions.HandleCommand(async () => await context.GetTable<WarningAction>().Select(a => a.Id).ToListAsync(token));
    }
    
    /// <summary>
    /// Delete warnings and respective actions
    /// </summary>
    /// <param name="context"></param>
    /// <param name="warnings"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    public async Task<Exception> DeleteWarnings(DbContext context, IEnumerable<AtlasWarning> warnings, CancellationToken token = default)
    {
        // With an empty input the repository is not called.
        if (!warnings.Any())
        {
            return null;
        }

        // Builds stub entities that carry only the Id, copied from each warning's DbId. The other
        // fields are left unset.
        var toDelete = warnings.Select(r => new AtlasDbWarning { Id = r.DbId});

        return await _warningAccess.DeleteMany(context, token, toDelete);
    }

    public async Task<Exception> DeleteWarningsActions(DbContext context, IEnumerable<string> warningIds, CancellationToken token = default)
    {
        // Removes every action whose DbWarningId appears in warningIds.
        return await _warningActionAccess.DeleteWhere(context, w => warningIds.Contains(w.DbWarningId), token);
    }
    
    public async Task<Exception> DeleteAllWarningsActions(DbContext context, CancellationToken token = default)
    {
        return await _warningActionAccess.DeleteAll(context, token);
    }

    /// <summary>
    /// Save warnings in batch mode
    /// </summary>
    /// <param name="context"></param>
    /// <param name="warnings"></param>
    /// <param name="sourceTreeRoot">root path of PVS reference tree</param>
    /// <param name="pathsRelativeTo">String path of directory such that represented paths can be relative to it</param>
    /// <param name="basePath"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    public async Task<Exception> SaveWarnings(DbContext context,
        List<AtlasWarning> warnings,
        string sourceTreeRoot,
        string pathsRelativeTo,
        string basePath = null,
        CancellationToken token = default)
    {
        // Ignore trivial case
        if (warnings.Count.Equals(0))
        {
            return null;
        }

        // Process batches
        foreach (var batch in AtlasUtils.GetBatchesBySize(warnings, AtlasConsts.PVSMapWarningSavingMaxBatchSizeCount))
        {
            // Each batch is converted and inserted before the next one is built. This keeps only
            // one batch of database entities alive at a time.
            var dbWarnings = batch.Select(r =>
                new AtlasDbWarning(r, sourceTreeRoot, pathsRelativeTo, basePath)).ToList();
            // Warnings of a batch are inserted before their actions. If a batch fails, all earlier
            // batches remain stored.
            var err = await _warningAccess.InsertMany(context, token, dbWarnings);
            if (err is not null)
            {
                return err;
            }

            // Actions marked Deleted are left out, so only live actions of this batch's warnings
            // are written.
            err = await _warningActionAccess.InsertMany(context, token, from w in dbWarnings from a in w.Actions where !a.State.Equals(EntityStateType.Deleted) select a);
            if (err is not null)
            {
                return err;
            }
        }

        return null;
    }

    /// <summary>
    /// Save application persistent data about this use on disk
    /// </summary>
    /// <param name="context"></param>
    /// <param name="meta"></param>
    /// <param name="token"></param>
    /// <returns></returns>
    public async Task<Exception> SaveAppDataMeta(DbContext context,
        AppDataMeta meta,
        CancellationToken token = default)
    {
        // Deleting before inserting keeps the table at a single row, which LoadAppDataMeta reads
        // back.
        var err = await _appDataMetaAccess.DeleteAll(context, token);
        if (err is not null)
        {
            return err;
        }

        return await _appDataMetaAccess.Insert(context, meta, token);
    }

    public async Task<(AppDataMeta, Exception)> LoadAppDataMeta(DbContext context,
        CancellationToken token = default)
    {
        var (metaItems, err) = await _appDataMetaAccess.GetAll(context, token);
        
        // Returns null when no record is stored or the read failed.
        return (metaItems?.FirstOrDefault(), err);
    }

    private static List<DbWorkspaceItem> GetAllWorkspaceItems<T>(IEnumerable<T> nodes, string rootPath, bool checkPVSExtensions = true) where T : class, IWorkspaceItem
    {
        var allItems = new List<DbWorkspaceItem>();
        // allItems is filled as a side effect of the recursion. The list that the recursion
        // returns holds only the top level.
        GetWorkspaceItemsInternal(nodes, allItems, rootPath, checkPVSExtensions);
        return allItems;
    }

    private static List<DbWorkspaceItem> GetWorkspaceItemsInternal<T>(IEnumerable<T> nodes,
        List<DbWorkspaceItem> allItems,
        string rootPath,
        bool checkPVSExtensions = true) where T : class, IWorkspaceItem
    {
        var rootItems = new List<DbWorkspaceItem>();
        foreach (var node in nodes)
        {
            // Ignore files
            if (!node.Expandable && checkPVSExtensions && AtlasUtils.IsReportFile(node.Value))
            {
                continue;
            }

            // Create new workspace item
            var currentNode = new DbWorkspaceItem(node, rootPath);
            if (!node.Expandable && !string.IsNullOrEmpty(node.Value))
            {
                // The file row reuses the item's Id. LoadWorkspaceFile relies on this link.
                // Content is filled in later by SaveWorkspace.
                currentNode.File = new DbWorkspaceItemFile
                {
                    Id = currentNode.Id,
                    OriginalPath = node.Value
                };
            }

            // Process children
            foreach (var child in GetWorkspaceItemsInternal(node.ChildrenList, allItems, rootPath, checkPVSExtensions))
            {
                currentNode.Children.Add(child);
                child.ParentId = currentNode.Id;
            }

            // Do not add empty expandable nodes
            if (currentNode.Expandable && currentNode.Children.Count.Equals(0))
            {
                continue;
            }

            rootItems.Add(currentNode);
            // Reached only for kept nodes, so allItems and rootItems never contain a dropped
            // folder.
            allItems.Add(currentNode);
        }

        return rootItems;
    }

}
