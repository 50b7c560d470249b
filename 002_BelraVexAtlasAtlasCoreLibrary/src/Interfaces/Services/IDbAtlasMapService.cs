/*
 * Declares the persistence operations for workspace items, analyzer warnings, warning actions and
 * app-data metadata, each run against a DbContext the caller supplies. As in IDbRepository, errors
 * come back as a nullable Exception or inside a result tuple instead of being thrown. Saving and
 * loading a workspace is generic over IWorkspaceItem types, while a single workspace file is
 * loaded by its item Id.
 */
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Database;
using BelraVex.Atlas.AtlasCoreLibrary.Database.Entities;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Interfaces.Services;

public interface IDbAtlasMapService
{
	Task<Exception?> SaveWorkspace<T>(DbContext context, 
		IEnumerable<T> workspaceItems,
		string rootPath, bool checkPVSExtensions = true, 
		CancellationToken token = default)
		where T:class, IWorkspaceItem;

	Task<(List<T>? items, Exception? exception)> LoadWorkspace<T>(DbContext context,
		CancellationToken token = default)
		where T : class, IWorkspaceItem;

	Task<(DbWorkspaceItemFile? file, Exception? exception)> LoadWorkspaceFile(DbContext context, 
		string itemId,
		CancellationToken token = default);

	Task<(List<string>? guids, Exception? exception)> LoadAllActionGuids(DbContext context,
		CancellationToken token = default);

	Task<Exception?> DeleteWarnings(DbContext context, IEnumerable<AtlasWarning?> warnings,
		CancellationToken token = default);
	
	/// <summary>
	/// Takes warning Id strings, while DeleteWarnings takes AtlasWarning objects; both sequences
	/// allow null elements.
	/// </summary>
	Task<Exception?> DeleteWarningsActions(DbContext context, IEnumerable<string?> warningIds,
		CancellationToken token = default);

	Task<Exception?> DeleteAllWarningsActions(DbContext context, 
		CancellationToken token = default);

	/// <summary>
	/// Takes a concrete List rather than an IEnumerable, two required path strings, and an optional
	/// basePath that defaults to null.
	/// </summary>
	Task<Exception?> SaveWarnings(DbContext context, List<AtlasWarning> warnings,
		string sourceTreeRoot, string pathsRelativeTo, string? basePath = null,
		CancellationToken token = default);

	Task<Exception?> SaveAppDataMeta(DbContext context, AppDataMeta meta,
		CancellationToken token = default);

	Task<(AppDataMeta? meta, Exception? exception)> LoadAppDataMeta(DbContext context,
		CancellationToken token = default);
}
