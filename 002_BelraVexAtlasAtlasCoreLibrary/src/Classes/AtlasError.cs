using System;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

/// <summary>
/// Custom exception class for Atlas application errors that occur during warning processing and file operations.
/// Provides structured error reporting for analysis failures with detailed context information.
/// </summary>
public class AtlasError : Exception
{
    /// <summary>
    /// Initializes a new instance of the AtlasError class with a specified error message.
    /// Creates an Atlas-specific exception with detailed context about analysis failures.
    /// </summary>
    /// <param name="message">The detailed error message describing the analysis failure or processing error</param>
    public AtlasError(string message) : base(message)
    {
    }
}
