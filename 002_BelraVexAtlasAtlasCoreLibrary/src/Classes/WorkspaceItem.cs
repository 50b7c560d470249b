/*
 * Tree node for a file or directory, created only through Create. Value holds the normalized path.
 * Text is the directory name for expandable items and the file name otherwise, both taken from the
 * path as given.
 */
using System.Collections.Generic;
using System.IO;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class WorkspaceItem : IWorkspaceItem {
    private WorkspaceItem(string path) {
        this.Value = AtlasUtils.NormalizePath(path);
    }
    
    public string DbId { get; set; }
    public string Value { get; init; }
    public string Text { get; set; }
    public bool Expandable { get; set; }
    public List<IWorkspaceItem> ChildrenList { get; set; } = [];

    public static IWorkspaceItem Create(string path, bool expandable) => new WorkspaceItem(path) {
        Expandable = expandable,
        Text = expandable ? new DirectoryInfo(path).Name : Path.GetFileName(path)
    };
}
