using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Configs;

/// <summary>
/// Provides fluent configuration for the DbWorkspaceItemFile entity mapping.
/// Maps the workspace item file entity to the 'workspace_items_files' table with appropriate column configurations.
/// </summary>
public static class DbWorkspaceItemFileConfig
{
    /// <summary>
    /// Configures the DbWorkspaceItemFile entity mapping including table, columns, and constraints.
    /// </summary>
    /// <typeparam name="T">The DbWorkspaceItemFile entity type to configure</typeparam>
    /// <param name="builder">Fluent mapping builder to configure</param>
    public static void Configure<T>(this FluentMappingBuilder builder) where T : DbWorkspaceItemFile
    {
        // Configure main entity mapping with primary key
        builder.Entity<T>()
            .HasTableName("workspace_items_files")
            .HasPrimaryKey(file => file.Id)
            
            // Configure Id property (workspace item identifier)
            .Property(file => file.Id)
                .HasColumnName("item_id")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure Content property (binary file content)
            .Property(file => file.Content)
                .HasColumnName("content")
                .HasDataType(LinqToDB.DataType.Binary);
                
        // Configure ignored property that exists in the entity but should not be mapped to database
        builder.Entity<T>()
            .Ignore(file => file.OriginalPath);
    }
}
