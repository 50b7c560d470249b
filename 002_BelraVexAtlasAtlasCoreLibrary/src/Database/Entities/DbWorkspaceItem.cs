using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;

/// <summary>
/// Database entity representing a workspace item in the hierarchical workspace tree structure.
/// Maps to the 'workspace_items' table and contains file system item information with parent-child relationships.
/// Supports both files and directories with nested hierarchical structure through self-referencing navigation properties.
/// </summary>
public class DbWorkspaceItem : IDbIdEntity
{
    public string Id { get; set; } = Guid.NewGuid().ToString();
    
    /// <summary>
    /// Parent item foreign key. Null for root-level items.
    /// Used to establish hierarchical relationships.
    /// </summary>
    /// <value>Parent item ID, or null if this is a root item</value>
    public string? ParentId { get; set; }
    
    /// <summary>
    /// Boolean flag indicating whether this item can be expanded to show children.
    /// True for directories, false for files.
    /// </summary>
    /// <value>True if item has children and can be expanded, false otherwise</value>
    public bool Expandable { get; set; }
    
    /// <summary>
    /// Navigation property for child items in the hierarchical tree structure.
    /// Contains all direct child items of this item.
    /// </summary>
    /// <value>Collection of child workspace items</value>
    public List<DbWorkspaceItem> Children { get; set; } = [];
    
    /// <summary>
    /// File system path or display value for this workspace item.
    /// Contains the path to the file or directory relative to the workspace root.
    /// </summary>
    /// <value>File system path or display name of the workspace item</value>
    public string? Value { get; set; }
    
    /// <summary>
    /// Navigation property for the associated file content.
    /// Contains file binary content and metadata stored separately from tree structure.
    /// </summary>
    /// <value>Database workspace item file content, or null if file content is not stored</value>
    public DbWorkspaceItemFile? File { get; set; }

    /// <summary>
    /// Creates a new DbWorkspaceItem instance from an IWorkspaceItem interface implementation.
    /// Converts workspace items to database-compatible format with relative path normalization.
    /// </summary>
    /// <param name="node">The workspace item interface implementation to copy data from</param>
    /// <param name="rootPath">Root path used to calculate relative paths within the workspace</param>
    public DbWorkspaceItem(IWorkspaceItem node, string rootPath)
    {
        Value = AtlasUtils.NormalizePath(AtlasUtils.GetRelativePath(rootPath, node.Value!));
        Expandable = node.Expandable;
    }
    
    /// <summary>
    /// Default parameterless constructor for LinqToDB and serialization purposes.
    /// Required by database mapping and object serialization frameworks.
    /// </summary>
    public DbWorkspaceItem()
    {
    }

    /// <summary>
    /// Converts this item and its children into workspace tree items, keeping the stored relative path as the value.
    /// </summary>
    public T ToFileSystemNode<T>() where T : class, IWorkspaceItem
    {
        var node = (T)T.Create(Value!, Expandable);
        node.DbId = Id;
        node.ChildrenList = IWorkspaceItem.Sort(Children.Select(c => c.ToFileSystemNode<T>()));
        return node;
    }
}
