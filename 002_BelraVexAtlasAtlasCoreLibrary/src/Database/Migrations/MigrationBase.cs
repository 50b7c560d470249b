using LinqToDB.Data;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
    public abstract class MigrationBase
    {
        /// <summary>
        /// The version with which we should run this migration
        /// </summary>
        public abstract int AppVersionOfMigration { get; }

        /// <summary>
        /// Perform the data migration from previous version to this one.
        /// </summary>
        /// <remarks>
        /// Assume that migrations are always performed within a transaction
        /// and don't manually manage the lifetime of them.
        /// Propagate exceptions, so that the environment can
        /// correctly roll back the transaction if necessary.
        /// </remarks>
        /// <param name="transaction">Transaction for operations with DB.
        /// Pass the transaction to all required migration steps to ensure that
        /// they are atomic.</param>
        public abstract Task Migrate(DataConnectionTransaction transaction);
        /// <summary>
        /// Indicates whether the migration needs to apply VACUUM command on SQLite database
        /// </summary>
        public virtual bool VACUUMNeeded => false;

        /// <summary>
        /// Check if it's possible to migrate
        /// </summary>
        /// <param name="version">Original version</param>
        /// <returns>true if it's possible</returns>
        public bool Check(int version)
        {
            return AppVersionOfMigration > version;
        }
    }
}
