using System.Reflection;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

/// <summary>
/// Provides static access to application version information from the program (entry) assembly.
/// Centralizes version management and ensures consistent version reporting throughout the application.
/// Extracts informational version and title metadata from the application assembly.
/// </summary>
public static class AppVersion
{
    private static readonly Assembly _assembly;
    private static readonly string? _assemblyTitle;
    private static readonly string? _assemblyInformationalVersion;

    /// <summary>
    /// Gets the application title from assembly attributes or assembly name as a fallback.
    /// Provides the display name of the application for user interface and logging purposes.
    /// </summary>
    /// <value>The application title string</value>
    public static string AssemblyTitle => _assemblyTitle!;
    
    /// <summary>
    /// Gets the informational version string from the assembly's AssemblyInformationalVersionAttribute.
    /// Contains detailed version information including build metadata and configuration details.
    /// </summary>
    /// <value>The informational version string, or "1.0.0.0" if not available</value>
    public static string AssemblyInformationalVersion => _assemblyInformationalVersion!;

    /// <summary>
    /// Static constructor that initializes version information from the program (entry) assembly.
    /// Extracts version and title metadata from assembly attributes with fallback values.
    /// </summary>
    static AppVersion()
    {
        _assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        _assemblyInformationalVersion = _assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
        if (string.IsNullOrWhiteSpace(_assemblyInformationalVersion))
        {
            _assemblyInformationalVersion = "1.0.0.0";
        }
        _assemblyTitle = _assembly?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? _assembly?.GetName().Name ?? "Unknown";
    }
}
