/*
 * Contract for stored entities, giving each a settable string Id that IDbRepository requires.
 */
namespace BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

public interface IDbIdEntity
{
	public string Id {
		get;
		set;
	}
}
