using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

/// <summary>
/// Comprehensive warning model representing a single static analysis warning with full context.
/// Contains warning details, source location, audit history, and SAST analyzer data.
/// Used throughout the application for warning processing and display operations.
/// </summary>
public class AtlasWarning
{
    /// <summary>
    /// Database primary key as auto-incrementing integer.
    /// Unique identifier for database storage and retrieval operations.
    /// </summary>
    /// <value>Database identity key for warning persistence</value>
    public int DbIdKey { get; set; }
    
    /// <summary>
    /// Unique identifier for database primary key and cross-referencing.
    /// Auto-generated GUID ensures uniqueness across all warnings in the system.
    /// </summary>
    /// <value>Database GUID identifier for warning resolution and actions</value>
    public string DbId { get; set; } = Guid.NewGuid().ToString();
    
    /// <summary>
    /// Gets or sets the default display order for warning collections.
    /// Used for sorting warnings in their default presentation order with lower values appearing first.
    /// </summary>
    /// <value>Integer representing the default sort order for UI display</value>
    public int DefaultOrder { get; set; }
    
    /// <summary>
    /// Gets or sets the file path where the warning was detected.
    /// Contains the primary location where the static analysis tool reported this warning.
    /// </summary>
    /// <value>Fully qualified file path string, defaults to empty string if not specified</value>
    public string FilePath { get; set; } = string.Empty;
    
    /// <summary>
    /// Gets or sets the favorite flag indicating whether this warning is marked as a favorite by the user.
    /// Provides user-driven bookmarking functionality for quick access to frequently reviewed warnings.
    /// </summary>
    /// <value>True if the warning is marked as favorite, false otherwise</value>
    public bool Favorite { get; set; }
    
    /// <summary>
    /// Gets or sets the list of project names that contain this warning.
    /// Used to identify which build projects or assemblies triggered this specific warning.
    /// </summary>
    /// <value>List of project name strings, defaults to empty list</value>
    public List<string> Projects { get; set; } = [];
    
    /// <summary>
    /// Gets or sets the analyzer-specific warning code that uniquely identifies the type of issue.
    /// Automatically sets CodeNumber when assigned.
    /// </summary>
    /// <value>Warning code string from the static analysis tool that detected the issue</value>
    public string Code {
        get { return code; }
        set
        {
            code = value;
            CodeNumber = AtlasUtils.ParseCodeNumber(code);
        }
    }
    
    /// <summary>
    /// Gets or sets the detailed warning message that describes the nature of the issue.
    /// Contains the human-readable description provided by the static analysis tool.
    /// </summary>
    /// <value>Warning description text</value>
    public string Message { get; set; }
    
    /// <summary>
    /// Gets or sets the hash of the source line after the warning's line.
    /// </summary>
    /// <value>Hash of the next line, or 0 if there is no such line</value>
    public uint CodeNext { get; set; }
    
    /// <summary>
    /// Gets or sets the hash of the source line before the warning's line.
    /// </summary>
    /// <value>Hash of the previous line, or 0 if there is no such line</value>
    public uint CodePrev { get; set; }
    
    /// <summary>
    /// Gets or sets the hash of the warning's source line.
    /// </summary>
    /// <value>Hash of the warning's line, or 0 if not specified</value>
    public uint CodeCurrent { get; set; }
    
    /// <summary>
    /// Gets or sets the current resolution status of the warning.
    /// </summary>
    /// <value>Current WarningStatusType enumeration value</value>
    public WarningStatusType Status { get; set; }
    
    /// <summary>
    /// Gets or sets the current severity level of the warning.
    /// </summary>
    /// <value>Current WarningSeverityType enumeration value</value>
    public WarningSeverityType Severity { get; set; }
    
    /// <summary>
    /// Gets or sets the analyzer types that detected this warning using flags enumeration.
    /// Indicates which static analysis tools identified this warning.
    /// </summary>
    /// <value>Flags enumeration combining all analyzer types that detected this warning</value>
    public WarningAnalyzerType AnalyzerTypes { get; set; }
    
    /// <summary>
    /// Gets or sets the SCM author responsible for the last change to the affected code.
    /// Provides attribution information for code changes that may have introduced or affected this warning.
    /// </summary>
    /// <value>SCM author username if available, null otherwise</value>
    public string? SCMAuthor { get; set; }
    
    /// <summary>
    /// Gets or sets the SCM revision (commit ID or change number) of the last code modification.
    /// Links the warning to the specific version control commit that last modified the affected code.
    /// </summary>
    /// <value>SCM revision identifier if available, null otherwise</value>
    public string? SCMRevision { get; set; }
    
    /// <summary>
    /// Gets or sets the date and time of the last SCM modification to the affected code.
    /// Provides temporal context for when the code that generated this warning was last changed.
    /// </summary>
    /// <value>DateTime of the last SCM change if available, null otherwise</value>
    public DateTime? SCMDate { get; set; }
    
    /// <summary>
    /// Gets or sets whether this warning is a reflection warning.
    /// </summary>
    /// <value>True if this is a reflection-related warning, false for regular analysis warnings</value>
    public bool Reflection { get; set; }
    
    /// <summary>
    /// Gets or sets the initial status of the warning when first loaded (before user modifications).
    /// Used to track changes and determine if the warning status has been modified by the user.
    /// </summary>
    /// <value>Initial WarningStatusType when the warning was first loaded</value>
    public WarningStatusType InitStatus { get; set; }
    
    /// <summary>
    /// Gets or sets the initial severity of the warning when first loaded (before user modifications).
    /// Used to track changes and determine if the warning severity has been modified by the user.
    /// </summary>
    /// <value>Initial WarningSeverityType when the warning was first loaded</value>
    public WarningSeverityType InitSeverity { get; set; }

    /// <summary>
    /// Gets the numeric portion of the warning code extracted from the Code property.
    /// Automatically calculated when the Code property is set, used for sorting and numerical comparison.
    /// </summary>
    /// <value>Numeric code value extracted from the warning code string</value>
    public int CodeNumber { get; private set; }
    
    /// <summary>
    /// Gets or sets whether any action has been performed on this warning by the user.
    /// Indicates if the warning state has been modified through the application interface.
    /// </summary>
    /// <value>True if actions have been performed on this warning, false otherwise</value>
    public bool ActionsStateChanged { get; set; }
    
    /// <summary>
    /// Gets or sets whether SAST (Static Application Security Testing) analyzer data has been modified.
    /// </summary>
    /// <value>True if SAST data has been modified, false otherwise</value>
    public bool SASTStateChanged { get; set; }
    
    /// <summary>
    /// Gets or sets whether all actions for this warning have been deleted.
    /// </summary>
    /// <value>True if all actions have been deleted, false otherwise</value>
    public bool AllActionsDeleted { get; set; }
    
    /// <summary>
    /// List of all actions performed on this warning including severity changes, status changes, and comments.
    /// Provides a complete audit trail of user modifications and important operations on the warning.
    /// </summary>
    /// <value>List of WarningAction objects, defaults to empty list</value>
    public List<WarningAction> Actions { get; set; } = [];
    
    /// <summary>
    /// List of specific file locations where the warning occurred.
    /// May contain multiple positions for a single warning.
    /// </summary>
    /// <value>List of AtlasWarningPosition objects with file paths and line numbers, defaults to empty list</value>
    public List<AtlasWarningPosition> Positions { get; set; } = [];
    
    /// <summary>
    /// Dictionary containing SAST values of the warning.
    /// Maps analyzer types to their associated value lists.
    /// </summary>
    /// <value>Dictionary mapping WarningAnalyzerType to list of values, defaults to empty dictionary</value>
    public Dictionary<WarningAnalyzerType, List<string>> SASTValues { get; set; } = [];
    
    /// <summary>
    /// Tracks the current state of this warning entity.
    /// Used to determine whether the warning has been added, modified, deleted, or remains unchanged.
    /// </summary>
    /// <value>EntityStateType indicating the current state</value>
    public EntityStateType State { get; set; }
    
    /// <summary>
    /// Indicates whether this warning is a dummy warning created for temporary processing.
    /// </summary>
    /// <value>True if this is a dummy warning, false for actual analysis warnings</value>
    public bool Dummy { get; set; }
    
    /// <summary>
    /// Reverts all changes made to this warning back to their initial loaded state.
    /// Resets severity, status, and removes unsaved actions while preserving saved ones.
    /// </summary>
    public void RevertChanges()
    {
        // Logic to revert changes to the warning properties
        foreach (var action in Actions.Where(a => !a.State.Equals(EntityStateType.Unchanged)).ToList())
        {
            if (action.State.Equals(EntityStateType.Added))
            {
                Actions.Remove(action);
            }
            else if (action.State.Equals(EntityStateType.Deleted))
            {
                action.State = EntityStateType.Unchanged;
            }
        }
        Status = InitStatus;
        Severity = InitSeverity;
        ActionsStateChanged = false;
        State = EntityStateType.Unchanged;
    }
    
    /// <summary>
    /// Saves the current warning state as the initial state for future comparison.
    /// Captures current severity and status for tracking whether the user has modified this warning.
    /// </summary>
    public void SaveInitData()
    {
        // Save current state of the warning properties
        InitStatus = Status;
        InitSeverity = Severity;
    }
    
    /// <summary>
    /// Default parameterless constructor for AtlasWarning class.
    /// Creates a new instance with all properties initialized to their default values using member initializers.
    /// </summary>
    public AtlasWarning()
    { }
    
    private string code;
    
    /// <summary>
    /// Generates a unique hash key for this warning based on its key attributes.
    /// Used for identifying duplicate warnings and for database operations.
    /// </summary>
    /// <param name="exactly">Whether to include exact position details in hash generation</param>
    /// <returns>A hash string uniquely identifying this warning</returns>
    public string GetPrimaryKeyHash(bool exactly = false)
    {
        if (Positions.Count.Equals(0))
        {
            return AtlasUtils.GetPrimaryKeyHashByProject(Message, Projects.FirstOrDefault()!, Code, CodePrev, CodeCurrent, CodeNext);
        }
        if (exactly)
        {
            return AtlasUtils.GetPrimaryKeyHashExactly(Message, FilePath, Code, CodePrev, CodeCurrent, CodeNext, Positions.FirstOrDefault()?.LineNumber);
        }
        return AtlasUtils.GetPrimaryKeyHash(Message, FilePath, Code, CodePrev, CodeCurrent, CodeNext);
    }
    
    /// <summary>
    /// Creates a deep copy of the current AtlasWarning instance.
    /// </summary>
    /// <returns>A new AtlasWarning instance with copied data</returns>
    public AtlasWarning BaseCopy()
    {
        var newWarning = new AtlasWarning()
        {
            Code = Code,
            Message = Message,
            FilePath = FilePath,
            CodePrev = CodePrev,
            CodeCurrent = CodeCurrent,
            CodeNext = CodeNext,
            Status = Status,
            Severity = Severity,
            InitStatus = InitStatus,
            InitSeverity = InitSeverity,
            AnalyzerTypes = AnalyzerTypes,
            Projects = [.. Projects],
            Positions = Positions.Count > 0 ? [.. Positions.Select(p => new AtlasWarningPosition(p.FilePath, p.LineNumber))] : [],
            SASTValues = SASTValues.Count > 0 ? SASTValues.ToDictionary(p => p.Key, p => p.Value.ToList()) : [],
            SCMAuthor = SCMAuthor,
            SCMDate = SCMDate,
            SCMRevision = SCMRevision,
            Favorite = Favorite,
        };
        newWarning.Actions = [.. Actions.Select(a => a.BaseCopy(newWarning.DbId))];
        return newWarning;
    }
}
