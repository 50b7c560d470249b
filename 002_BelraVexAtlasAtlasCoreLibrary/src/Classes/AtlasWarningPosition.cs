using System.Text.Json.Serialization;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

/// <summary>
/// Represents a specific file location and line number where a warning occurs.
/// Used to provide detailed source location information for static analysis warnings.
/// </summary>
public class AtlasWarningPosition(string filePath, int lineNumber)
{
    /// <summary>
    /// Gets or sets the file path where the warning occurs in this specific position.
    /// </summary>
    /// <value>The file path string where the warning is located</value>
    [JsonPropertyName("file_path")]
    public string FilePath { get; set; } = filePath;
    
    /// <summary>
    /// Gets or sets the line number within the file where the warning occurs.
    /// </summary>
    /// <value>The line number where the warning is triggered</value>
    [JsonPropertyName("line_number")]
    public int LineNumber { get; set; } = lineNumber;
}
