/*
 * For version 6, converts the stored action dates, edit times and SCM dates with SQLite's utc
 * modifier, which treats each value as local time and shifts it to UTC.
 */
using LinqToDB.Data;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
	public class MigrationV6 : MigrationBase
	{
		public override int AppVersionOfMigration => 6;

		public override async Task Migrate(DataConnectionTransaction transaction)
		{
			await transaction.DataConnection.SetCommand(@"UPDATE warning_actions SET date = datetime(date, 'utc');")
				.ExecuteAsync();
			// The null filter keeps missing edit times and SCM dates null instead of passing them
			// through datetime().
			await transaction.DataConnection.SetCommand(@"UPDATE warning_actions SET edited_at = datetime(edited_at, 'utc') where edited_at is not null;")
				.ExecuteAsync();
			await transaction.DataConnection.SetCommand(@"UPDATE warnings SET scm_date = datetime(scm_date, 'utc') where scm_date is not null;")
				.ExecuteAsync();
		}
	}
}
