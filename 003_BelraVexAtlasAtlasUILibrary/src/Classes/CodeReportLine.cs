/*
 * A report code-fragment line and whether it is highlighted.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public record CodeReportLine(string Content, bool Highlighted);
