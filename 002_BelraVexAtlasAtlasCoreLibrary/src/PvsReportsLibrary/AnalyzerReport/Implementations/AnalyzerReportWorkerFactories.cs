/*
 * Hands out a reader factory that picks a reader by the settings' runtime type. JSON settings give
 * a JsonReportReader and plog settings a PlogReportReader. Any other settings, null included,
 * throw NotSupportedException. Each Create call builds a new reader.
 */
using System;
using PvsReportsLibrary.AnalyzerReport.Interfaces;

namespace PvsReportsLibrary.AnalyzerReport.Implementations;

public class AnalyzerReportWorkerFactories
{
	public IAnalyzerReportReaderFactory CreateReportReaderFactory() => new AnalyzerReportReaderFactory();

	private class AnalyzerReportReaderFactory : IAnalyzerReportReaderFactory
	{
		public IAnalyzerReportReader Create(AnalyzerReportReaderSettings? settings) => settings switch
		{
			JsonReportReaderReaderSettings json => new JsonReportReader(json),
			PlogReportReaderReaderSettings plog => new PlogReportReader(plog),
			_ => throw new NotSupportedException("The report format is not supported: expected a .plog or .json analyzer report.")
		};
	}
}
