using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;

/// <summary>
/// Database entity representing workspace item file content storage for files within the workspace tree.
/// Maps to the 'workspace_items_files' table and contains binary file content with metadata.
/// Stores actual file content separately from the hierarchical tree structure.
/// </summary>
public class DbWorkspaceItemFile : IDbIdEntity
{
    public string? Id { get; set; }
    
    /// <summary>
    /// Binary content of the file, stored as byte array.
    /// Contains the actual file data for workspace items that represent files.
    /// </summary>
    /// <value>Binary file content as byte array, or null if no content is stored</value>
    public byte[]? Content { get; set; }
    
    /// <summary>
    /// Original file path and relative path information.
    /// Stores the original file location and relative path for reference.
    /// </summary>
    /// <value>Original file path string, or null if not specified</value>
    public string? OriginalPath { get; set; }
    
    /// <summary>
    /// Default parameterless constructor for LinqToDB and serialization purposes.
    /// Required by database mapping and object serialization frameworks.
    /// </summary>
    public DbWorkspaceItemFile()
    {
    }
}
