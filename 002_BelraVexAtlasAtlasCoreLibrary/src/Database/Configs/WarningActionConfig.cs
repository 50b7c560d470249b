using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Configs;

/// <summary>
/// Provides fluent configuration for the WarningAction entity mapping.
/// Maps the base action entity and its derived types to the 'warning_actions' table with inheritance discriminator.
/// </summary>
public static class WarningActionConfig
{
    /// <summary>
    /// Configures the WarningAction entity mapping including table, columns, and inheritance types.
    /// Sets up discriminator-based inheritance for different action types.
    /// </summary>
    /// <typeparam name="T">The WarningAction entity type to configure</typeparam>
    /// <param name="builder">Fluent mapping builder to configure</param>
    public static void Configure<T>(this FluentMappingBuilder builder) where T : WarningAction
    {
        // Configure main entity mapping with primary key
        builder.Entity<T>()
            .HasTableName("warning_actions")
            .HasPrimaryKey(action => action.IdKey)
            
            // Configure IdKey property (auto-increment integer primary key)
            .Property(action => action.IdKey)
                .HasColumnName("id_key")
                .IsIdentity()
                
            // Configure Id property (string identifier)
            .Property(action => action.Id)
                .HasColumnName("id")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure Date property (DateTime when action occurred)
            .Property(action => action.Date)
                .HasColumnName("date")
                .HasDataType(LinqToDB.DataType.DateTime2)
                
            // Configure Author property (username of the user who performed the action)
            .Property(action => action.Author)
                .HasColumnName("author")
                .HasDataType(LinqToDB.DataType.NVarChar)
                
            // Configure DbType property (discriminator for inheritance)
            .Property(action => action.DbType)
                .HasColumnName("type")
                .HasDataType(LinqToDB.DataType.Int32)
                .IsDiscriminator()
                
            // Configure DbWarningId property (foreign key to warning)
            .Property(action => action.DbWarningId)
                .HasColumnName("warning")
                .HasDataType(LinqToDB.DataType.NVarChar)
                .IsNotNull();
                
        // Configure ignored properties that are not mapped to database
        builder.Entity<T>()
            .Ignore(action => action.State)
            .Ignore(action => action.AddedByQualityProfile);
                
        // Configure inheritance with discriminator values
        builder.Entity<T>()
            .Inheritance(x => x.DbType, 
                AtlasConsts.WarningSeverityActionDiscriminatorId, typeof(WarningSeverityAction))
            .Inheritance(x => x.DbType, 
                AtlasConsts.WarningStatusActionDiscriminatorId, typeof(WarningStatusAction))
            .Inheritance(x => x.DbType, 
                AtlasConsts.WarningCommentActionDiscriminatorId, typeof(WarningCommentAction));

        // Configure WarningSeverityAction specific properties
        builder.Entity<WarningSeverityAction>()
            .Property(action => action.Severity)
                .HasColumnName("severity")
                .HasDataType(LinqToDB.DataType.Int32);

        // Configure WarningStatusAction specific properties
        builder.Entity<WarningStatusAction>()
            .Property(action => action.Status)
                .HasColumnName("status")
                .HasDataType(LinqToDB.DataType.Int32);

        // Configure WarningCommentAction specific properties
        builder.Entity<WarningCommentAction>()
            .Property(action => action.Comment)
                .HasColumnName("comment")
                .HasDataType(LinqToDB.DataType.NVarChar)
                .Property(action => action.Edited)
                .HasColumnName("edited")
                .HasDataType(LinqToDB.DataType.Boolean)
                .Property(action => action.EditedBy)
                .HasColumnName("edited_by")
                .HasDataType(LinqToDB.DataType.NVarChar)
                .Property(action => action.EditedAt)
                .HasColumnName("edited_at")
                .HasDataType(LinqToDB.DataType.DateTime2);
    }
}
