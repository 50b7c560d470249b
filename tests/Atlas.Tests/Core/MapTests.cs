/*
 * Saves warnings, their markup actions, workspace files and metadata into a map database file,
 * then loads them back to check what survives. It also checks updating markup in an existing map
 * and migrating a map built with an old table layout. DbAtlasMapService writes and reads metadata,
 * warnings and the workspace, while DesktopDbAtlasAsyncService loads and updates warnings. Both
 * are built from fresh repositories for each test instance.
 */
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using LinqToDB;
using LinqToDB.Data;

namespace Atlas.Tests.Core;

public class MapTests
{
	/// <summary>
	/// The map service works through one repository per table plus a LocalOSProvider.
	/// </summary>
	private readonly DbAtlasMapService _mapService = new(new DbRepository<DbWorkspaceItem>(), new DbRepository<DbWorkspaceItemFile>(),
		new DbRepository<WarningAction>(), new DbRepository<AppDataMeta>(), new DbRepository<AtlasDbWarning>(), new LocalOSProvider());

	private readonly DesktopDbAtlasAsyncService _asyncService = new(new DbRepository<AtlasDbWarning>(), new DbRepository<WarningAction>());

	/// <summary>
	/// Opens the map in write mode, loads every warning with its actions, and fails the test on any
	/// load error.
	/// </summary>
	private async Task<List<AtlasWarning>> Load(string map)
	{
		await using var context = DbContext.Create(map, writeMode: true);
		var (warnings, error) = await _asyncService.LoadWarningsAsync(context, loadActions: true);
		Assert.Null(error);
		return warnings;
	}

	[Fact]
	public async Task WarningsActionsAndSourcesAreSavedAndLoadedBack()
	{
		var root = TestData.NewFolder();
		Directory.CreateDirectory(Path.Combine(root, "src"));
		await File.WriteAllTextAsync(Path.Combine(root, "src", "main.cpp"), "int main() { return 0; }\n");
		await File.WriteAllTextAsync(Path.Combine(root, "src", "settings.json"), "{ \"a\": 1 }\n");
		File.Copy(TestData.Path("report.plog"), Path.Combine(root, "report.plog"));
		var warning = new AtlasWarning { Code = "V501", Message = "m", FilePath = $"{root}/src/main.cpp", Projects = ["app"] };
		warning.Positions.Add(new AtlasWarningPosition($"{root}/src/main.cpp", 1));
		// Status, severity and one kept comment make three actions. The second comment is removed
		// before saving.
		warning.ChangeStatus(WarningStatusType.Confirmed, "alice");
		warning.ChangeSeverity(WarningSeverityType.Minor, "alice");
		warning.AddComment("first", "alice");
		warning.AddComment("dropped", "alice");
		warning.RemoveAction(warning.Actions.OfType<WarningCommentAction>().Last());
		// The tree takes the files with these three extensions under root.
		var (tree, _) = WorkspaceTreeBuilder.BuildTreeByExtensions<WorkspaceItem>(root, [".cpp", ".json", ".plog"]);

		var map = Path.Combine(root, "review.pvsmap");
		// Metadata, warnings and workspace are saved in one transaction and committed together
		// before the context closes.
		await using (var context = DbContext.Create(map))
		{
			await using var transaction = await context.BeginTransactionAsync();
			Assert.Null(await _mapService.SaveAppDataMeta(context, new AppDataMeta { Mode = AppDataMode.WarningsWorkspace }));
			// Passing root as the last argument is expected to store the file path relative to it,
			// as src/main.cpp.
			Assert.Null(await _mapService.SaveWarnings(context, [warning], null, root));
			Assert.Null(await _mapService.SaveWorkspace(context, tree, root));
			await transaction.CommitTransactionAsync();
		}

		await using (var context = DbContext.Create(map, writeMode: true))
		{
			var (meta, _) = await _mapService.LoadAppDataMeta(context);
			Assert.Equal(AppDataMode.WarningsWorkspace, meta.Mode);
			var (items, _) = await _mapService.LoadWorkspace<WorkspaceItem>(context);
			// Only the src folder comes back at the top level, and its children carry paths
			// relative to root.
			var src = Assert.Single(items);
			Assert.Equal(["src/main.cpp", "src/settings.json"], src.ChildrenList.Select(i => i.Value));
			// Stored file content is raw bytes, decoded here as UTF-8 and compared with the text
			// that was written.
			var (file, _) = await _mapService.LoadWorkspaceFile(context, src.ChildrenList[0].DbId);
			Assert.Equal("int main() { return 0; }\n", System.Text.Encoding.UTF8.GetString(file.Content));
		}

		var loaded = Assert.Single(await Load(map));
		Assert.Equal("src/main.cpp", loaded.FilePath);
		Assert.Equal((WarningStatusType.Confirmed, WarningSeverityType.Minor), (loaded.Status, loaded.Severity));
		Assert.Equal(["first"], loaded.Actions.OfType<WarningCommentAction>().Select(a => a.Comment));
		// Three actions remain: the status change, the severity change and the kept comment.
		Assert.Equal(3, loaded.Actions.Count);
	}

	[Fact]
	public async Task MarkupChangedInAnOpenMapIsWrittenIntoIt()
	{
		var root = TestData.NewFolder();
		var map = Path.Combine(root, "review.pvsmap");
		var warning = new AtlasWarning { Code = "V501", Message = "m", FilePath = "/src/a.cpp", Projects = ["app"] };
		warning.AddComment("first", "alice");
		await using (var context = DbContext.Create(map))
		{
			await _mapService.SaveAppDataMeta(context, new AppDataMeta { Mode = AppDataMode.WarningsOnly });
			await _mapService.SaveWarnings(context, [warning], null, "/");
		}

		var loaded = (await Load(map)).Single();
		// Editing changes a comment's text in place, so after these edits there are still exactly
		// two comment actions.
		loaded.ChangeComment(loaded.Actions.OfType<WarningCommentAction>().Single(), "edited", "alice");
		loaded.AddComment("second", "bob");
		loaded.ChangeComment(loaded.Actions.OfType<WarningCommentAction>().Last(), "second, edited", "bob");
		loaded.ChangeStatus(WarningStatusType.FalsePositive, "bob");
		loaded.ChangeFavorite(true);
		// The loaded warning and its new markup are written back through the async service in a
		// committed transaction.
		await using (var context = DbContext.Create(map, writeMode: true))
		{
			await using var transaction = await context.BeginTransactionAsync();
			Assert.Null(await _asyncService.UpdateWarningsAsync(context, [loaded]));
			await transaction.CommitTransactionAsync();
		}

		var updated = (await Load(map)).Single();
		// Ordering by date puts the first author's edited comment before the second author's.
		Assert.Equal(["edited", "second, edited"], updated.Actions.OfType<WarningCommentAction>().OrderBy(a => a.Date).Select(a => a.Comment));
		Assert.Equal(WarningStatusType.FalsePositive, updated.Status);
		Assert.True(updated.Favorite);
	}

	[Fact]
	public async Task OldMapIsMigratedToTheCurrentVersion()
	{
		var map = Path.Combine(TestData.NewFolder(), "old.pvsmap");
		// Builds the old layout with raw SQL: a mode-only meta table, and a reports table that
		// keeps projects, positions, SAST values and actions as JSON.
		await using (var connection = DbContext.CreateDataConnection(BelraVex.Atlas.AtlasCoreLibrary.AtlasUtils.GetDbConnectionString(map)))
		{
			await connection.ExecuteAsync("""
				CREATE TABLE app_data_meta (id NVarChar, mode INTEGER NOT NULL);
				INSERT INTO app_data_meta (id, mode) VALUES ('m', 1);
				CREATE TABLE reports (id NVarChar, code NVarChar, favorite Bit NOT NULL, message NVarChar, file_path NVarChar,
					code_next BigInt NOT NULL, code_prev BigInt NOT NULL, code_current BigInt NOT NULL, status INTEGER NOT NULL,
					severity INTEGER NOT NULL, analyzer_types INTEGER NOT NULL, projects Json, positions Json, sast Json, actions Json);
				INSERT INTO reports VALUES ('w1', 'V501', 0, 'm', 'a.cpp', 0, 0, 0, 1, 1, 516, '["app"]',
					'[{"FilePath":"a.cpp","LineNumber":3}]', '{"512":["CWE-570"]}',
					'[{"$type":"BelraVex.Atlas.BlazorViewer.Classes.ReportStatusAction, Viewer","Author":"alice","Date":"2020-01-01 10:00:00","Status":1},{"$type":"BelraVex.Atlas.BlazorViewer.Classes.ReportCommentAction, Viewer","Author":"alice","Date":"2020-01-01 10:00:00","Comment":"why","Edited":false}]');
				INSERT INTO reports VALUES ('w2', 'V2001', 0, 'm', 'b.cpp', 0, 0, 0, 0, 1, 96, '["app"]', '[]', '{"MISRAC":["MISRA-C-1.1"]}', '[]');
				INSERT INTO reports VALUES ('w3', 'V3001', 0, 'm', 'c.cpp', 0, 0, 0, 0, 1, 128, '["app"]', '[]', '{"AUTOSAR":["M1-1"]}', '[]');
				""");
		}

		var migrator = new PVSMapMigrator();
		// The old-layout file reports version 0 together with the migrations still to apply.
		var (version, migrations) = await migrator.GetPendingMigrations(map);
		Assert.Equal(0, version);
		Assert.Null(await migrator.ApplyPendingMigrations(map, migrations));

		// Reading the pending migrations again gives version 6, so the file now carries the
		// current version.
		Assert.Equal(6, (await migrator.GetPendingMigrations(map)).fileVersion);
		var warnings = (await Load(map)).OrderBy(w => w.Code).ToList();
		// The V3001 row is not among the loaded warnings after migration.
		Assert.Equal(["V2001", "V501"], warnings.Select(w => w.Code));
		// Analyzer flags and SAST values are expected to be rebuilt from the old integer and JSON
		// columns.
		Assert.Equal(WarningAnalyzerType.MISRAC2012 | WarningAnalyzerType.MISRACpp2008, warnings[0].AnalyzerTypes);
		Assert.Equal(["MISRA-C-1.1"], warnings[0].SASTValues[WarningAnalyzerType.MISRAC2012]);
		var identical = warnings[1];
		Assert.Equal(WarningAnalyzerType.General | WarningAnalyzerType.CWE, identical.AnalyzerTypes);
		Assert.Equal(["CWE-570"], identical.SASTValues[WarningAnalyzerType.CWE]);
		Assert.Equal(WarningStatusType.Wontfix, identical.Status);
		Assert.Equal(("a.cpp", 3), (identical.Positions[0].FilePath, identical.Positions[0].LineNumber));
		// Actions stored in the JSON under the Report*Action type names come back as comment and
		// status actions.
		Assert.Equal(["why"], identical.Actions.OfType<WarningCommentAction>().Select(a => a.Comment));
		Assert.Equal(WarningStatusType.Wontfix, identical.Actions.OfType<WarningStatusAction>().Single().Status);
	}
}
