using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Configs;

/// <summary>
/// Provides fluent configuration for the DbWorkspaceItem entity mapping.
/// Maps the workspace item entity to the 'workspace_items' table with appropriate column configurations.
/// </summary>
public static class DbWorkspaceItemConfig
{
    /// <summary>
    /// Configures the DbWorkspaceItem entity mapping including table, columns, and constraints.
    /// </summary>
    /// <typeparam name="T">The DbWorkspaceItem entity type to configure</typeparam>
    /// <param name="builder">Fluent mapping builder to configure</param>
    public static void Configure<T>(this FluentMappingBuilder builder) where T : DbWorkspaceItem
    {
        // Configure main entity mapping with primary key
        builder.Entity<T>()
            .HasTableName("workspace_items")
            .HasPrimaryKey(item => item.Id)
            
            // Configure ParentId property (nullable foreign key in hierarchical structure)
            .Property(item => item.ParentId)
                .HasColumnName("parentId")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure Expandable property (boolean flag for UI tree expansion)
            .Property(item => item.Expandable)
                .HasColumnName("expandable")
                .HasDataType(LinqToDB.DataType.Boolean)
                .IsNullable(false)
                
            // Configure Value property (file system path or display value)
            .Property(item => item.Value)
                .HasColumnName("value")
                .HasDataType(LinqToDB.DataType.NVarChar);
                
        // Configure self-referencing one-to-many relationship for hierarchical children
        builder.Entity<T>().Association(
            x => x.Children,   // Navigation property for child collection
            (x, child) => x.Id == child.ParentId, // Child foreign key pointing to parent
            true);             // Association can be null
        
        // Configure one-to-one relationship with DbWorkspaceItemFile for file content
        builder.Entity<T>().Association(
            x => x.File,         // Navigation property from DbWorkspaceItem
            (x, y) => x.Id == y.Id, // DbWorkspaceItem.Id matches DbWorkspaceItemFile.Id
            true);             // Association can be null
    }
}
