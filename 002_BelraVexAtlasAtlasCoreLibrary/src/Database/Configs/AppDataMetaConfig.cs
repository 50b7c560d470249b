using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Configs;

/// <summary>
/// Provides fluent configuration for the AppDataMeta entity mapping.
/// Maps the metadata entity to the 'app_data_meta' table with appropriate column configurations.
/// </summary>
public static class AppDataMetaConfig
{
    /// <summary>
    /// Configures the AppDataMeta entity mapping including table, columns, and constraints.
    /// </summary>
    /// <typeparam name="T">The AppDataMeta entity type to configure</typeparam>
    /// <param name="builder">Fluent mapping builder to configure</param>
    public static void Configure<T>(this FluentMappingBuilder builder) where T : AppDataMeta
    {
        // Configure main entity mapping with primary key
        builder.Entity<T>()
            .HasTableName("app_data_meta")
            .HasPrimaryKey(meta => meta.Id)
            
            // Configure Mode property
            .Property(meta => meta.Mode)
                .HasColumnName("mode")
                .HasDataType(LinqToDB.DataType.Int32)
                .IsNullable(false)
                
            // Configure Version property
            .Property(meta => meta.Version)
                .HasColumnName("version")
                .HasDataType(LinqToDB.DataType.Int32)
                .IsNullable(false);
    }
}
