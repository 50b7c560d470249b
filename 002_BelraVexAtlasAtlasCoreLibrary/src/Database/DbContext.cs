/*
 * Opens SQLite databases through linq2db, with every entity mapping built once into a shared
 * schema. The static constructor fills that schema before any instance exists, and the private
 * constructor binds each new context to it. Create opens a context on a file and issues table
 * creation for the five entity types, returning null on any failure. CreateRaw skips table
 * creation, and CreateDataConnection builds a plain connection without the shared mappings.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.SQLite;
using LinqToDB.Mapping;

using BelraVex.Atlas.AtlasCoreLibrary.Database.Configs;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database;

public class DbContext : DataContext
{
    /// <summary>
    /// Built once per process in the static constructor and shared by every context, so mapping
    /// configuration is not repeated per connection.
    /// </summary>
    private static readonly MappingSchema _mappingSchema;

    static DbContext()
    {
        _mappingSchema = new MappingSchema();
        ConfigureMappings(_mappingSchema);
    }

    /// <summary>
    /// Private, so contexts come only from CreateRaw or Create, and each one carries the shared
    /// mapping schema.
    /// </summary>
    private DbContext(string connectionString)
        : base(new DataOptions()
            .UseSQLite(connectionString, SQLiteProvider.Microsoft)
            .UseMappingSchema(_mappingSchema))
    {
    }

    public static DbContext CreateRaw(string connectionString)
    {
        return new (connectionString);
    }

    /// <summary>
    /// In write mode the file must already exist, otherwise the thrown exception falls into the
    /// catch and null is returned. Any failure while opening or creating tables also returns null
    /// rather than throwing.
    /// </summary>
    public static DbContext? Create(string filePath, bool writeMode = false)
    {
        DbContext? context = null;
        try
        {
            if (writeMode && !File.Exists(filePath))
                throw new FileNotFoundException(filePath);

            var connectionString = AtlasUtils.GetDbConnectionString(filePath);
            context = new DbContext(connectionString);

            // The same flag set is passed to every CreateTable call below.
            var tableOptions = TableOptions.CreateIfNotExists | TableOptions.DropIfExists;

            context.CreateTable<AppDataMeta>(tableOptions: tableOptions);
            context.CreateTable<DbWorkspaceItem>(tableOptions: tableOptions);
            context.CreateTable<DbWorkspaceItemFile>(tableOptions: tableOptions);
            context.CreateTable<AtlasDbWarning>(tableOptions: tableOptions);
            context.CreateTable<WarningAction>(tableOptions: tableOptions);

            return context;
        }
        catch (Exception exc)
        {
            Console.WriteLine(exc.ToString());
            // Null-safe because the missing-file exception is thrown before the context is
            // assigned.
            context?.Dispose();
            return null;
        }
    }

    /// <summary>
    /// Uses no custom mapping schema, unlike the contexts built by this class.
    /// </summary>
    public static DataConnection CreateDataConnection(string connectionString)
    {
        var dataOptions = new DataOptions()
            .UseSQLite(connectionString, SQLiteProvider.Microsoft);
        return new (dataOptions);
    }

    private static void ConfigureMappings(MappingSchema mappingSchema)
    {
        var builder = new FluentMappingBuilder(mappingSchema);

        AppDataMetaConfig.Configure<AppDataMeta>(builder);
        AtlasDbWarningConfig.Configure<AtlasDbWarning>(builder);
        DbWorkspaceItemConfig.Configure<DbWorkspaceItem>(builder);
        DbWorkspaceItemFileConfig.Configure<DbWorkspaceItemFile>(builder);
        WarningActionConfig.Configure<WarningAction>(builder);

        // The Configure calls only record mappings on the builder, and Build applies them to the
        // schema.
        builder.Build();
    }
}
