using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Configs;

/// <summary>
/// Provides fluent configuration for the AtlasDbWarning entity mapping.
/// Maps the complex warning entity with all its properties and relationships to the 'warnings' table.
/// Configures primary key, columns, data types, and collection relationships.
/// </summary>
public static class AtlasDbWarningConfig
{
    /// <summary>
    /// Configures the AtlasDbWarning entity mapping including table, columns, and associations.
    /// </summary>
    /// <typeparam name="T">The AtlasDbWarning entity type to configure</typeparam>
    /// <param name="builder">Fluent mapping builder to configure</param>
    public static void Configure<T>(this FluentMappingBuilder builder) where T : AtlasDbWarning
    {
        // Configure main entity mapping with primary key
        builder.Entity<T>()
            .HasTableName("warnings")
            .HasPrimaryKey(warning => warning.IdKey)
            
            // Configure IdKey property (auto-increment integer primary key)
            .Property(warning => warning.IdKey)
                .HasColumnName("id_key")
                .IsIdentity()
                
            // Configure Id property (string identifier)
            .Property(warning => warning.Id)
                .HasColumnName("id")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure DefaultOrder property
            .Property(warning => warning.DefaultOrder)
                .HasColumnName("default_order")
                .HasDataType(LinqToDB.DataType.Int32)
                
            // Configure Code property (analyzer-specific warning code)
            .Property(warning => warning.Code)
                .HasColumnName("code")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure Favorite property
            .Property(warning => warning.Favorite)
                .HasColumnName("favorite")
                .HasDataType(LinqToDB.DataType.Boolean)
                .IsNullable(false)
                
            // Configure Message property
            .Property(warning => warning.Message)
                .HasColumnName("message")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure FilePath property
            .Property(warning => warning.FilePath)
                .HasColumnName("file_path")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure CodeNext property (UInt)
            .Property(warning => warning.CodeNext)
                .HasColumnName("code_next")
                .HasDataType(LinqToDB.DataType.Int64)
                .IsNullable(false)
                
            // Configure CodePrev property (UInt)
            .Property(warning => warning.CodePrev)
                .HasColumnName("code_prev")
                .HasDataType(LinqToDB.DataType.Int64)
                .IsNullable(false)
                
            // Configure CodeCurrent property (UInt)
            .Property(warning => warning.CodeCurrent)
                .HasColumnName("code_current")
                .HasDataType(LinqToDB.DataType.Int64)
                .IsNullable(false)
                
            // Configure Reflection property
            .Property(warning => warning.Reflection)
                .HasColumnName("reflection")
                .HasDataType(LinqToDB.DataType.Boolean)
                .IsNullable(false)
                
            // Configure Status property (enum)
            .Property(warning => warning.Status)
                .HasColumnName("status")
                .HasDataType(LinqToDB.DataType.Int32)
                .IsNullable(false)
                
            // Configure Severity property (enum)
            .Property(warning => warning.Severity)
                .HasColumnName("severity")
                .HasDataType(LinqToDB.DataType.Int32)
                .IsNullable(false)
                
            // Configure AnalyzerTypes property (flags enum)
            .Property(warning => warning.AnalyzerTypes)
                .HasColumnName("analyzer_types")
                .HasDataType(LinqToDB.DataType.Int32)
                .IsNullable(false)
                
            // Configure Projects property (JSON serialized list)
            .Property(warning => warning.Projects)
                .HasColumnName("projects")
                .HasDataType(LinqToDB.DataType.Structured)
                
            // Configure Positions property (JSON serialized list)
            .Property(warning => warning.Positions)
                .HasColumnName("positions")
                .HasDataType(LinqToDB.DataType.Structured)
                
            // Configure SAST property (JSON serialized dictionary)
            .Property(warning => warning.SAST)
                .HasColumnName("sast")
                .HasDataType(LinqToDB.DataType.Structured)
                
            // Configure SCMAuthor property (nullable string)
            .Property(warning => warning.SCMAuthor)
                .HasColumnName("scm_author")
                .HasDataType(LinqToDB.DataType.NVarChar)
                .IsNullable(true)
                
            // Configure SCMRevision property (nullable string)
            .Property(warning => warning.SCMRevision)
                .HasColumnName("scm_revision")
                .HasDataType(LinqToDB.DataType.NVarChar)
                .IsNullable(true)
                
            // Configure SCMDate property (nullable DateTime)
            .Property(warning => warning.SCMDate)
                .HasColumnName("scm_date")
                .HasDataType(LinqToDB.DataType.DateTime2)
                .IsNullable(true);

        // Configure one-to-many association with WarningAction
        builder.Entity<AtlasDbWarning>()
            .Association(
                x => x.Actions,    // Navigation property from DB warning
                (x, child) => x.Id == child.DbWarningId, // Actions reference the warning by its Id
                true);             // Association can be null
    }
}   
