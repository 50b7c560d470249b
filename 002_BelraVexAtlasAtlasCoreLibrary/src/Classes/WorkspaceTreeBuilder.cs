using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public static partial class WorkspaceTreeBuilder {
    /// <summary>
    /// Extensions need the leading dot, as in ".cs". The match is case-sensitive, so ".CS" files
    /// are left out. An enumeration failure returns a null tree with the error.
    /// </summary>
    public static (List<T> Tree, Exception Error) BuildTreeByExtensions<T>(string rootPath, params IEnumerable<string> extensions)
        where T : class, IWorkspaceItem {
        var (allPaths, error) = GetAllPaths(rootPath);

        if (error is not null) {
            return (null, error);
        }

        var filePaths = allPaths.Where(p => extensions.Contains(Path.GetExtension(p)));

        return (BuildTreeInternal<T>(rootPath, filePaths), null);
    }

    private static (IEnumerable<string> Paths, Exception Error) GetAllPaths(string rootPath) {
        // Hidden and system entries are skipped, and so is everything under a hidden or system
        // directory.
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
