/*
 * Read-only view of one report warning, filled by the JSON and plog readers through the Warning
 * class. Its member names are the keys or element names those formats use. CodePrev, CodeCurrent
 * and CodeNext hold line hashes as ErrorInfo.GetHashCodePVS computes them.
 */
using System.Collections.Generic;
using PvsReportsLibrary.AnalyzerWarning.Enums;

namespace PvsReportsLibrary.AnalyzerWarning.Interfaces;

public interface IAnalyzerWarning
{
	int DefaultOrder { get; }
	string ErrorCode { get; }
	string Message { get; }
	int Level { get; }
	AnalyzerType AnalyzerType { get; }
	bool FalseAlarmMark { get; }
	bool Favorite { get; }
	string FileName { get; }
	int LineNumber { get; }
	IEnumerable<string> ProjectNames { get; }
	IEnumerable<IAnalyzerWarningPosition> Positions { get; }
	uint CodePrev { get; }
	uint CodeCurrent { get; }
	uint CodeNext { get; }
	string SastId { get; }
	int CweId { get; }
}

public interface IAnalyzerWarningPosition
{
	string FilePath { get; }
	uint LineNumber { get; }
}
