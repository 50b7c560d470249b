/*
 * Declares the AppDataMode options and the change states an entity can be in.
 */
namespace BelraVex.Atlas.AtlasCoreLibrary.Types;

public enum AppDataMode
{
	None,
	WarningsOnly,
	WarningsWorkspace
}

public enum EntityStateType {
	Unchanged, 
	Changed,
	Deleted,
	Added
}
