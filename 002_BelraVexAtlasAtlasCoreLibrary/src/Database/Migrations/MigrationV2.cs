/*
 * Moves review actions out of the JSON actions column of warnings into their own warning_actions
 * table, then rebuilds warnings around an autoincrement integer key, id_key. The actions are read
 * into memory before any table is created or dropped, because the rebuild discards the actions
 * column. Both halves are guarded by existence checks. A VACUUM is always requested afterwards to
 * reclaim the space of the dropped table.
 */
using LinqToDB.Async;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
	public class MigrationV2 : MigrationBase
	{
		public override bool VACUUMNeeded => true;
		public override int AppVersionOfMigration => 2;

		[Table("warnings")]
		private class WarningDto
		{
			[Column("id")]
			public string Id { get; private set; }
			[Column("actions")]
			public string Actions { get; private set; }
		}

		/// <summary>
		/// Serves both as the JSON target, through the snake_case names that MigrationV1 produced,
		/// and as the row type for the bulk insert. Each action gets a fresh GUID string id.
		/// </summary>
		[Table("warning_actions")]
		private class ActionsModel
		{
			[Column("id")]
			public string Id = Guid.NewGuid().ToString();
			[Column("warning")]
			public string Warning { get; set; }
			[Column("type")]
			public int Type { get; set; }
			[Column("author")]
			[JsonProperty("author")]
			public string Author { get; private set; }
			[Column("date")]
			[JsonProperty("date")]
			public string Date { get; private set; }
			[Column("severity")]
			[JsonProperty("severity")]
			public int Severity { get; private set; }
			[Column("status")]
			[JsonProperty("status")]
			public int Status { get; private set; }
			[Column("comment")]
			[JsonProperty("comment")]
			public string Comment { get; private set; }
			[Column("edited")]
			[JsonProperty("edited")]
			public bool Edited { get; private set; }
			[Column("edited_by")]
			[JsonProperty("edited_by")]
			public string EditedBy { get; private set; }
			[Column("edited_at")]
			[JsonProperty("edited_at")]
			public string EditedAt { get; private set; }
			/// <summary>
			/// This property has no Column attribute, so it is read from the JSON but never
			/// inserted; its value survives only through Type.
			/// </summary>
			[JsonProperty("$type")]
			public string ActionType { get; private set; }
		}

		public override async Task Migrate(DataConnectionTransaction transaction)
		{
			var actions = new List<ActionsModel>();

			var countTable = await transaction.DataConnection.SetCommand(@"SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='warning_actions';")
				.ExecuteAsync<int>();
			// The existing table is taken as proof that the actions were already moved, so the
			// copy runs at most once.
			if (countTable == 0)
			{
				var warnings = await transaction.DataConnection.GetTable<WarningDto>()
										.ToListAsync() ?? throw new NullReferenceException("Can't read Warning Id and Warning Actions from 'warnings' table");
				foreach (var item in warnings)
				{
					// With metadata handling set to Ignore, $type is read as an ordinary property
					// and binds to ActionType, instead of being consumed as Json.NET type
					// metadata.
					var elements = JsonConvert.DeserializeObject<IEnumerable<ActionsModel>>(item.Actions, new JsonSerializerSettings() { MetadataPropertyHandling = MetadataPropertyHandling.Ignore })
						?? throw new NullReferenceException($"Can't deserialize row like a Warning Actions: {item.Actions}");
					foreach (var element in elements)
					{
						// Example: severity becomes 1 and status becomes 2; comment and any other
						// tag become 3.
						element.Type = element.ActionType switch
						{
							"severity" => 1,
							"status" => 2,
							_ => 3
						};
						// Actions are linked to warnings by the GUID string id, not by id_key,
						// which does not exist yet at this point.
						element.Warning = item.Id;
					}
					actions.AddRange(elements);
				}

				await transaction.DataConnection.SetCommand(@"
				CREATE TABLE [warning_actions]
				(
					[id_key]    INTEGER   NOT NULL PRIMARY KEY AUTOINCREMENT,
					[id]        NVarChar      NULL,
					[type]      INTEGER   NOT NULL,
					[warning]   NVarChar  NOT NULL,
					[author]    NVarChar      NULL,
					[date]      DateTime  NOT NULL,
					[severity]  INTEGER   NOT NULL,
					[status]    INTEGER   NOT NULL,
					[comment]   NVarChar      NULL,
					[edited]    Bit       NOT NULL,
					[edited_by] NVarChar      NULL,
					[edited_at] DateTime      NULL
				);")
					.ExecuteAsync();

				// The bulk copy is skipped for an empty list, so a database without actions still
				// ends up with an empty table.
				if (actions.Count > 0)
					await transaction.DataConnection.BulkCopyAsync(actions);
			}

			var countCol = await transaction.DataConnection.SetCommand(@"SELECT COUNT(*) FROM pragma_table_info('warnings') WHERE name = 'id_key'")
				.ExecuteAsync<int>();
			if (countCol == 0)
			{
				// SQLite cannot add an autoincrement primary key with ALTER TABLE, so the table is
				// rebuilt: every column except actions is copied, and id_key values are assigned
				// by AUTOINCREMENT during the insert.
				await transaction.DataConnection.SetCommand(@"
				CREATE TABLE [warnings_new]
				(
					[id]             NVarChar      NULL,
					[id_key]         INTEGER   NOT NULL PRIMARY KEY AUTOINCREMENT,
					[default_order]  INTEGER   NOT NULL,
					[code]           NVarChar      NULL,
					[favorite]       Bit       NOT NULL,
					[message]        NVarChar      NULL,
					[file_path]      NVarChar      NULL,
					[code_next]      BigInt    NOT NULL,
					[code_prev]      BigInt    NOT NULL,
					[code_current]   BigInt    NOT NULL,
					[status]         INTEGER   NOT NULL,
					[severity]       INTEGER   NOT NULL,
					[analyzer_types] INTEGER   NOT NULL,
					[projects]       Json          NULL,
					[positions]      Json          NULL,
					[sast]           Json          NULL
				);

				INSERT INTO warnings_new (id, default_order, code, favorite, message, file_path, code_next, code_prev, code_current, status, severity, analyzer_types, projects, positions, sast)
				SELECT id, default_order, code, favorite, message, file_path, code_next, code_prev, code_current, status, severity, analyzer_types, projects, positions, sast FROM warnings;

				DROP TABLE warnings;

				ALTER TABLE warnings_new RENAME TO warnings;")
					.ExecuteAsync();
			}
		}
	}
}
