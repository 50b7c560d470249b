/*
 * An AtlasError subtype that carries only a message.
 */
namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class DbException : AtlasError
{
	public DbException(string message) : base(message) { }
}
