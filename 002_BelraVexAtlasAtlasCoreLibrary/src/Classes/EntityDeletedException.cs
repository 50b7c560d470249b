/*
 * Exception that can also carry a type and an object; both are set only by the constructor.
 */
using System;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class EntityDeletedException(string message, Type? type = null, object? obj = null) : Exception(message)
{
	public Type? Type { get; private set; } = type;

	public object? Object { get; private set; } = obj;
}
