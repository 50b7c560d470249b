/*
 * Settings that tell a report reader where its text comes from, plus serializer settings for JSON
 * reports. The settings' subtype decides which reader the factory builds. Each reader calls
 * TextReaderFactory once per Read and does not close what it returns.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace PvsReportsLibrary.AnalyzerReport;

public abstract class AnalyzerReportReaderSettings(Func<TextReader> textReaderFactory)
{
	public Func<TextReader> TextReaderFactory { get; } = textReaderFactory;
}

public class JsonReportReaderReaderSettings(Func<TextReader> textReaderFactory, JsonSerializerSettings serializerSettings)
	: AnalyzerReportReaderSettings(textReaderFactory)
{
	public JsonSerializerSettings SerializerSettings { get; } = serializerSettings;
}

public class PlogReportReaderReaderSettings(Func<TextReader> textReaderFactory)
	: AnalyzerReportReaderSettings(textReaderFactory);
