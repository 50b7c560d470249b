/*
 * Builds a workspace tree from the files under a root directory. BuildTreeByExtensions lists every
 * non-hidden, non-system file recursively through GetAllPaths and keeps those whose extension is
 * in the given set. It passes them to BuildTreeInternal, which links each file into directory
 * items keyed by path. Enumeration errors come back as the second tuple element instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public static partial class WorkspaceTreeBuilder {
    public static (List<T> Tree, Exception Error) BuildTreeByExtensions<T>(string rootPath, params IEnumerable<string> extensions)
        where T : class, IWorkspaceItem {
        var (allPaths, error) = GetAllPaths(rootPath);

        if (error is not null) {
            return (null, error);
        }

        // Extensions must include the leading dot and match by exact, case-sensitive string
        // comparison: ".cs" matches, "cs" does not.
        var filePaths = allPaths.Where(p => extensions.Contains(Path.GetExtension(p)));

        return (BuildTreeInternal<T>(rootPath, filePaths), null);
    }

    /// <summary>
    /// Builds the tree of the files under rootPath: directories become expandable items holding their children,
    /// and the top-level items under rootPath are returned, directories first.
    /// </summary>
    private static List<T> BuildTreeInternal<T>(string rootPath, IEnumerable<string> filePaths)
        where T : class, IWorkspaceItem {
        // Paths are compared as normalized '/'-separated strings; trimming the trailing slash lets
        // the length test below stop exactly at the root.
        var root = AtlasUtils.NormalizePath(rootPath).TrimEnd('/');
        var directories = new Dictionary<string, IWorkspaceItem>();
        var topLevel = new List<IWorkspaceItem>();

        foreach (var filePath in filePaths) {
            var child = T.Create(filePath, false);
            var parentPath = filePath[..filePath.LastIndexOf('/')];

            // Climbs from the file toward the root, creating directory items on first sight;
            // reaching an existing directory ends the climb, since its ancestors are already
            // linked. For example, with root /r, the file /r/a/b/x.cs creates /r/a/b and /r/a and
            // adds /r/a to the top level, and a later /r/a/y.cs just joins /r/a. A file directly
            // under the root skips the loop and becomes top-level.
            while (child is not null && parentPath.Length > root.Length) {
                var isNew = !directories.TryGetValue(parentPath, out var directory);
                if (isNew) {
                    directories[parentPath] = directory = T.Create(parentPath, true);
                }

                directory.ChildrenList.Add(child);
                child = isNew ? directory : null;
                parentPath = parentPath[..parentPath.LastIndexOf('/')];
            }

            if (child is not null) {
                topLevel.Add(child);
            }
        }

        return IWorkspaceItem.Sort(topLevel).Cast<T>().ToList();
    }

    private static (IEnumerable<string> Paths, Exception Error) GetAllPaths(string rootPath) {
        EnumerationOptions enumerationOptions = new() {
            AttributesToSkip = FileAttributes.Hidden | FileAttributes.System,
            RecurseSubdirectories = true
        };

        try {
            return (Directory.GetFiles(rootPath, "*.*", enumerationOptions).Select(AtlasUtils.NormalizePath), null);
        } catch (Exception e) {
            return (null, e);
        }
    }
}
