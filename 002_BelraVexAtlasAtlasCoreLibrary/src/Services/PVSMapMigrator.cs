/*
 * Brings a database file up to the current schema. GetPendingMigrations reads the stored version
 * from app_data_meta and picks the registered migrations whose Check accepts it, ordered by
 * AppVersionOfMigration. ApplyPendingMigrations runs them in one transaction and writes each
 * migration's version after it. After the commit, it vacuums the file if any applied migration
 * asks for that.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LinqToDB.Data;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;

namespace BelraVex.Atlas.AtlasCoreLibrary.Services;

public class PVSMapMigrator
{
    #region const

    /// <summary>
    /// A new schema step has to be listed here to be found; the order used comes from
    /// AppVersionOfMigration, not from this list's order.
    /// </summary>
    private static readonly List<MigrationBase> _migrations =
    [
        new MigrationV1(),
        new MigrationV2(),
        new MigrationV3(),
        new MigrationV4(),
        new MigrationV5(),
        new MigrationV6()
    ];

    #endregion

    public async Task<(int? fileVersion, List<MigrationBase> migrationsToPerform)> GetPendingMigrations(string filePath)
    {
        try
        {
            // A missing file lands in the catch below, which yields a null version and no
            // migrations.
            if (!File.Exists(filePath))
                throw new FileNotFoundException(filePath);

            using var connection = DbContext.CreateDataConnection(AtlasUtils.GetDbConnectionString(filePath));

            var fileVersion = await GetDbVersion(connection);
            var migrationsToPerform = _migrations.Where(m => m.Check(fileVersion))
                .OrderBy(m => m.AppVersionOfMigration)
                .ToList();

            return (fileVersion, migrationsToPerform);
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            return (null, []);
        }
    }

    public async Task<Exception?> ApplyPendingMigrations(string filePath, List<MigrationBase>? migrations)
    {
        if (migrations is null || migrations.Count.Equals(0))
            return null;

        try
        {
            using var connection = DbContext.CreateDataConnection(AtlasUtils.GetDbConnectionString(filePath));
            // All migrations and version writes share this transaction, so a failure in any step
            // commits nothing and the file keeps its old version.
            await using var transaction = await connection.BeginTransactionAsync();

            foreach (var migration in migrations.OrderBy(m => m.AppVersionOfMigration))
            {
                await Task.Delay(10);
                await migration.Migrate(transaction);
                await SetDbVersion(transaction, migration.AppVersionOfMigration);
            }

            await transaction.CommitAsync();

            // VACUUM is run on the connection after the commit, outside the transaction.
            if (migrations.Any(m => m.VACUUMNeeded))
                await connection.ExecuteAsync("VACUUM;");

            return null;
        }
        catch(Exception e)
        {
            return e;
        }
    }

    private static async Task<int> GetDbVersion(DataConnection connection)
    {
        try
        {
            // Any failure reading the version, for instance a missing table, yields 0, so
            // migrations whose Check accepts 0 are offered.
            return await connection.SetCommand("SELECT version FROM app_data_meta").ExecuteAsync<int>();
        }
        catch
        {
            return 0;
        }
    }

    private static async Task SetDbVersion(DataConnectionTransaction transaction, int version)
    {
        // The update has no WHERE clause, so every row of app_data_meta receives the new version.
        var command = transaction.DataConnection.SetCommand("UPDATE app_data_meta SET version = @version", new DataParameter
        {
            Name = "version",
            Value = version
        });

        await command.ExecuteAsync();
    }
}
