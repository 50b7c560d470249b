/*
 * Adds the nullable scm_author, scm_revision and scm_date columns to warnings for version 4.
 */
using LinqToDB.Data;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
	public class MigrationV4 : MigrationBase
	{
		public override int AppVersionOfMigration => 4;

		public override async Task Migrate(DataConnectionTransaction transaction)
		{
			var countCol = await transaction.DataConnection.SetCommand(@"SELECT COUNT(*) FROM pragma_table_info('warnings') WHERE name = 'scm_author'")
				.ExecuteAsync<int>();
			// Checking only scm_author assumes that the three columns are always added together,
			// as they are in this statement.
			if (countCol == 0)
			{
				await transaction.DataConnection.SetCommand(@"
			ALTER TABLE warnings ADD COLUMN 'scm_author' NVARCHAR;
			ALTER TABLE warnings ADD COLUMN 'scm_revision' NVARCHAR;
			ALTER TABLE warnings ADD COLUMN 'scm_date' DATETIME;")
					.ExecuteAsync();
			}
		}
	}
}
