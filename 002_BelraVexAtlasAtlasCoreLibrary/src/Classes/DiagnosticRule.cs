/*
 * Record describing one diagnostic rule: a required id plus optional name, help text, help link,
 * tags and severity.
 */
using System.Collections.Generic;
using BelraVex.Atlas.AtlasCommonLibrary;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public record DiagnosticRule(string RuleId, string? RuleName, string? HelpText, string? HelpUrl,
	List<string>? RuleTags, WarningSeverityType? Severity);
