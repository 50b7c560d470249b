/*
 * Brings a version 0 database to version 1 within the given transaction. It renames a reports
 * table to warnings, adds the version and default_order columns when they are missing, and
 * rewrites the actions and positions JSON. The actions JSON is rewritten from PascalCase keys and
 * full class names to snake_case keys and short type tags. Each step first checks whether it is
 * needed, so a partly upgraded file gets only the steps it lacks. The rename must come first,
 * because every later statement names the warnings table.
 */
using LinqToDB.Data;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
	public class MigrationV1 : MigrationBase
	{
		public override int AppVersionOfMigration => 1;

		public override async Task Migrate(DataConnectionTransaction transaction)
		{
			var reportsTableCount = await transaction.DataConnection.SetCommand(@"SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='reports';")
				.ExecuteAsync<int>();
			if (reportsTableCount > 0)
			{
				await transaction.DataConnection.SetCommand(@"ALTER TABLE reports RENAME TO 'warnings';")
					.ExecuteAsync();
			}

			var countCol = await transaction.DataConnection.SetCommand(@"SELECT COUNT(*) FROM pragma_table_info('app_data_meta') WHERE name = 'version'")
				.ExecuteAsync<int>();
			if (countCol == 0)
			{
				await transaction.DataConnection.SetCommand(@"ALTER TABLE app_data_meta ADD COLUMN 'version' INTEGER DEFAULT 0;")
					.ExecuteAsync();
			}
			var defaultOrderColumnCount = await transaction.DataConnection.SetCommand(@"SELECT COUNT(*) FROM pragma_table_info('warnings') WHERE name = 'default_order'")
				.ExecuteAsync<int>();
			if (defaultOrderColumnCount == 0)
			{
				await transaction.DataConnection.SetCommand(@"ALTER TABLE warnings ADD COLUMN 'default_order' INTEGER DEFAULT 0;")
					.ExecuteAsync();
			}
			// The result is 1 only when at least one actions value still contains the old
			// class-name prefix.
			var oldActionTypesFound = await transaction.DataConnection.SetCommand(@"SELECT 1 WHERE EXISTS ( SELECT 1 FROM warnings WHERE instr(actions, 'BelraVex.Atlas.BlazorViewer.Classes.') > 0);")
				.ExecuteAsync<int>();
			if (oldActionTypesFound > 0)
			{
				// Each array element is rebuilt key by key. Keys starting with EditedAt or
				// EditedBy become edited_at and edited_by, and other keys are lowercased, which
				// leaves $type unchanged. The three known $type class names become severity,
				// status or comment. JSON booleans are rewrapped with json() so they stay true and
				// false instead of becoming 1 and 0. Example: an action with the $type
				// ...ReportStatusAction and the key Author becomes one with $type status and the
				// key author. Positions only get file_path and line_number keys.
				await transaction.DataConnection.SetCommand(@"UPDATE warnings SET
				actions = (SELECT 
					json_group_array(
						(
							SELECT json_group_object(
	      					CASE 
								WHEN key LIKE 'EditedAt%' THEN 'edited_at'
								WHEN key LIKE 'EditedBy%' THEN 'edited_by'
								ELSE lower(key)
							END,
	      					CASE 
								WHEN key = '$type' THEN
	            					CASE
										WHEN value LIKE 'BelraVex.Atlas.BlazorViewer.Classes.ReportSeverityAction%' THEN 'severity'
										WHEN value LIKE 'BelraVex.Atlas.BlazorViewer.Classes.ReportStatusAction%' THEN 'status'
										WHEN value LIKE 'BelraVex.Atlas.BlazorViewer.Classes.ReportCommentAction%' THEN 'comment'
										ELSE value
	            					END
            					WHEN type = 'true' THEN json('true')
            					WHEN type = 'false' THEN json('false')
	        					ELSE value
	    					END)
							FROM json_each(item.value)
						)
					)
					FROM json_each(actions) as item),
				positions = (SELECT 
				  json_group_array(
					(
						SELECT json_group_object(
						CASE 
							WHEN key LIKE 'FilePath%' THEN 'file_path'
							WHEN key LIKE 'LineNumber%' THEN 'line_number'
							ELSE lower(key)
						END,
						value)
						FROM json_each(item.value)
					)
				)
				FROM json_each(positions) as item);")
					.ExecuteAsync();
			}
		}
	}
}
