/*
 * Analyzer kinds of a warning; PVSSummary and Module mark summary and module records.
 */
namespace PvsReportsLibrary.AnalyzerWarning.Enums;

public enum AnalyzerType
{
	Undefined,
	General,
	Optimizations,
	x64,
	CustomerSpecific,
	MISRAC2012,
	OWASP,
	PVSSummary,
	Module
}
