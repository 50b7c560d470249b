using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using BelraVex.PVSStudio.CommonTypes.JsonPvsReport;
using PvsReportsLibrary.AnalyzerReport.Interfaces;
using PvsReportsLibrary.AnalyzerWarning.Interfaces;

namespace PvsReportsLibrary.AnalyzerReport.Implementations;

/// <summary>
/// Reads a .plog (XML) analyzer report: a root &lt;AnalyzerReport&gt; holding one &lt;Warning&gt; element per record,
/// whose child elements are the member names of <see cref="IAnalyzerWarning"/>:
/// <code>
/// &lt;AnalyzerReport&gt;
///   &lt;Warning&gt;
///     &lt;ErrorCode&gt;V501&lt;/ErrorCode&gt; &lt;Message&gt;...&lt;/Message&gt; &lt;Level&gt;1&lt;/Level&gt;
///     &lt;AnalyzerType&gt;General&lt;/AnalyzerType&gt; &lt;FalseAlarmMark&gt;false&lt;/FalseAlarmMark&gt;
///     &lt;Favorite&gt;false&lt;/Favorite&gt; &lt;DefaultOrder&gt;1&lt;/DefaultOrder&gt;
///     &lt;FileName&gt;/src/a.cpp&lt;/FileName&gt; &lt;LineNumber&gt;10&lt;/LineNumber&gt;
///     &lt;ProjectNames&gt;&lt;ProjectName&gt;app&lt;/ProjectName&gt;&lt;/ProjectNames&gt;
///     &lt;Positions&gt;&lt;Position&gt;&lt;FilePath&gt;/src/a.cpp&lt;/FilePath&gt;&lt;LineNumber&gt;10&lt;/LineNumber&gt;&lt;/Position&gt;&lt;/Positions&gt;
///     &lt;CodePrev&gt;0&lt;/CodePrev&gt; &lt;CodeCurrent&gt;0&lt;/CodeCurrent&gt; &lt;CodeNext&gt;0&lt;/CodeNext&gt;
///     &lt;SastId&gt;CWE-570&lt;/SastId&gt; &lt;CweId&gt;570&lt;/CweId&gt;
///   &lt;/Warning&gt;
/// &lt;/AnalyzerReport&gt;
/// </code>
/// Summary and module records are warnings whose AnalyzerType is PVSSummary or Module. Missing elements keep their defaults.
/// </summary>
internal class PlogReportReader(PlogReportReaderReaderSettings settings) : IAnalyzerReportReader
{
	private static readonly XmlSerializer Serializer = new(typeof(List<Warning>), new XmlRootAttribute("AnalyzerReport"));

	public List<IAnalyzerWarning> Read(CancellationToken token = default)
	{
		using var reader = XmlReader.Create(settings.TextReaderFactory(), new XmlReaderSettings { CloseInput = false });
		var warnings = (List<Warning>)Serializer.Deserialize(reader)!;
		token.ThrowIfCancellationRequested();
		return warnings.Cast<IAnalyzerWarning>().ToList();
	}
}
