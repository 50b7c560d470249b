using System.Collections.Generic;
using System.IO;
using System.Threading;
using BelraVex.PVSStudio.CommonTypes.JsonPvsReport;
using Newtonsoft.Json;
using PvsReportsLibrary.AnalyzerReport.Interfaces;
using PvsReportsLibrary.AnalyzerWarning.Interfaces;

namespace PvsReportsLibrary.AnalyzerReport.Implementations;

/// <summary>
/// Reads a .json analyzer report: one object with a "version" and a "warnings" array, each element one warning
/// whose keys are the member names of <see cref="IAnalyzerWarning"/>:
/// <code>
/// { "version": 3,
///   "warnings": [ { "ErrorCode": "V501", "Message": "...", "Level": 1, "AnalyzerType": "General",
///                   "FalseAlarmMark": false, "Favorite": false, "DefaultOrder": 1,
///                   "FileName": "/src/a.cpp", "LineNumber": 10, "ProjectNames": [ "app" ],
///                   "Positions": [ { "FilePath": "/src/a.cpp", "LineNumber": 10 } ],
///                   "CodePrev": 0, "CodeCurrent": 0, "CodeNext": 0, "SastId": "CWE-570", "CweId": 570,
///                   "AnalyzedSourceFiles": [ ... ] } ] }
/// </code>
/// The warnings are read one by one from the stream with the caller's serializer settings.
/// </summary>
internal class JsonReportReader(JsonReportReaderReaderSettings settings) : IAnalyzerReportReader
{
	public List<IAnalyzerWarning> Read(CancellationToken token = default)
	{
		var warnings = new List<IAnalyzerWarning>();
		var serializer = JsonSerializer.Create(settings.SerializerSettings);
		using var reader = new JsonTextReader(settings.TextReaderFactory()) { CloseInput = false };

		while (reader.Read())
		{
			if (reader.TokenType != JsonToken.PropertyName || reader.Depth != 1 || !"warnings".Equals(reader.Value))
				continue;

			reader.Read();
			if (reader.TokenType != JsonToken.StartArray)
				throw new InvalidDataException("The \"warnings\" of the report is not an array.");

			while (reader.Read() && reader.TokenType != JsonToken.EndArray)
			{
				token.ThrowIfCancellationRequested();
				warnings.Add(serializer.Deserialize<Warning>(reader));
			}
		}

		return warnings;
	}
}
