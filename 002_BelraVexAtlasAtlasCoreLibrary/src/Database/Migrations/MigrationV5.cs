/*
 * For version 5, rewrites status 1 as status 3 in both warning_actions and warnings, then adds a
 * reflection bit column that defaults to 0 when it is missing.
 */
using LinqToDB.Data;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
	public class MigrationV5 : MigrationBase
	{
		public override int AppVersionOfMigration => 5;

		public override async Task Migrate(DataConnectionTransaction transaction)
		{
			await transaction.DataConnection.SetCommand(@"UPDATE warning_actions SET status = 3 where status = 1;")
				.ExecuteAsync();
			await transaction.DataConnection.SetCommand(@"UPDATE warnings SET status = 3 where status = 1;")
				.ExecuteAsync();
			// Unlike the status updates above, this step is guarded, so it is skipped when the
			// column already exists.
			var countCol = await transaction.DataConnection.SetCommand(@"SELECT COUNT(*) FROM pragma_table_info('warnings') WHERE name = 'reflection'")
				.ExecuteAsync<int>();
			if (countCol == 0)
			{
				await transaction.DataConnection.SetCommand(@"ALTER TABLE warnings ADD COLUMN 'reflection' BIT DEFAULT 0;")
					.ExecuteAsync();
			}
		}
	}
}
