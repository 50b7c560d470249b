/*
 * Read returns every warning of one report as a list. The factory builds the reader that matches
 * the given settings.
 */
using System.Collections.Generic;
using System.Threading;
using PvsReportsLibrary.AnalyzerWarning.Interfaces;

namespace PvsReportsLibrary.AnalyzerReport.Interfaces;

public interface IAnalyzerReportReader
{
	List<IAnalyzerWarning> Read(CancellationToken token = default);
}

public interface IAnalyzerReportReaderFactory
{
	IAnalyzerReportReader Create(AnalyzerReportReaderSettings? settings);
}
