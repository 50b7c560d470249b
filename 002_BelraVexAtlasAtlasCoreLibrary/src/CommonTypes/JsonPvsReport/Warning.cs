using System.Collections.Generic;
using System.Xml.Serialization;
using PvsReportsLibrary.AnalyzerWarning.Enums;
using PvsReportsLibrary.AnalyzerWarning.Interfaces;

namespace BelraVex.PVSStudio.CommonTypes.JsonPvsReport;

/// <summary>
/// One warning of an analyzer report (an element of the .json report's "warnings" array, or a Warning record of a .plog).
/// </summary>
public class Warning : IAnalyzerWarning
{
	public int DefaultOrder { get; set; }
	public string ErrorCode { get; set; } = string.Empty;
	public string Message { get; set; } = string.Empty;
	public int Level { get; set; }
	public AnalyzerType AnalyzerType { get; set; }
	public bool FalseAlarmMark { get; set; }
	public bool Favorite { get; set; }
	public string FileName { get; set; } = string.Empty;
	public int LineNumber { get; set; }
	[XmlArrayItem("ProjectName")]
	public List<string> ProjectNames { get; set; } = [];
	public List<Position> Positions { get; set; } = [];
	public uint CodePrev { get; set; }
	public uint CodeCurrent { get; set; }
	public uint CodeNext { get; set; }
	public string SastId { get; set; } = string.Empty;
	public int CweId { get; set; }
	/// <summary>
	/// Source files the analyzer read for this warning; large, so the viewer skips it when reading.
	/// </summary>
	public List<string> AnalyzedSourceFiles { get; set; } = [];

	IEnumerable<string> IAnalyzerWarning.ProjectNames => ProjectNames;
	IEnumerable<IAnalyzerWarningPosition> IAnalyzerWarning.Positions => Positions;
}

public class Position : IAnalyzerWarningPosition
{
	public string FilePath { get; set; } = string.Empty;
	public uint LineNumber { get; set; }
}
