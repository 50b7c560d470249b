/*
 * Renders one warning as an HTML block for the warnings report: a table with the code linked to
 * its docs page, the message, the status, the file and line, and the code fragment, followed by a
 * comments table when the warning has comments. GetTableHtml takes fragment lines from a
 * dictionary the caller prepares and the position text from GetWarningFileAndLine, which asks the
 * report state container for the source root and base path. Text taken from warnings, source lines
 * and comments goes through a shared HTML encoder, while localized strings are inserted as they
 * are.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Collections.Generic;
using System.Text.Unicode;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public static class WarningsReportTable
{
    /// <summary>
    /// One shared encoder, created once with an empty list of allowed Unicode ranges, serves all
    /// warning, source and comment text.
    /// </summary>
    private static readonly HtmlEncoder htmlEncoder = HtmlEncoder.Create(Array.Empty<UnicodeRange>());

    /// <summary>
    /// warningsLines maps a warning to the first line number of its fragment and the fragment's
    /// lines; a warning missing from it gets the localized no-fragment text. comments may be null.
    /// </summary>
    public static string GetTableHtml(AtlasWarning warning, GridCategoryType category, Dictionary<AtlasWarning, (int LineNumber, List<CodeReportLine> Lines)> warningsLines, IUserContainer userContainer, IReportStateContainer reportStateContainer, CommentsDictionary comments, AtlasLocalizationProvider localizer)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("<div class=\"warning-table-container\">");

        builder.Append("<table class=\"warning-table\">");
        builder.Append("<thead>");
        builder.Append("<tr>");
        builder.Append($"<th>{localizer.StatisticsTab_WReport_Table_Warning}</th>");
        builder.Append($"<th>{localizer.WarningStatus}</th>");
        builder.Append("</tr>");
        builder.Append("</thead>");
        builder.Append("<tbody>");

        builder.Append("<tr>");
        builder.Append("<td>");
        // The docs link depends on both the warning code and the user's language.
        builder.Append($"<a href=\"{UIUtils.GetEVBENORSiteDiagnosticDocsUrl(warning.Code, userContainer.Language)}\">{htmlEncoder.Encode(warning.Code)}</a>");
        builder.Append($"<span> {htmlEncoder.Encode(warning.Message)}</span>");
        builder.Append("</td>");
        // rowspan 2 makes the status cell cover both the code and message row and the file and
        // line row below it.
        builder.Append($"<td rowspan=\"2\" class=\"warning-status-cell\">{localizer.GetLocalizedWarningStatusType(warning.Status)}</td>");
        builder.Append("</tr>");

        builder.Append("<tr>");
        // Empty when the warning has no positions.
        builder.Append($"<td>{htmlEncoder.Encode(GetWarningFileAndLine(warning, category, reportStateContainer))}</td>");
        builder.Append("</tr>");

        builder.Append("<tr>");
        builder.Append("<td colspan=\"2\">");

        // The fragment row spans both columns so the code gets the full table width.
        if (warningsLines.TryGetValue(warning, out (int LineNumber, List<CodeReportLine> Lines) value))
        {
            // Seeds the CSS counter named line with the fragment's LineNumber so that the line
            // numbers follow the source position.
            builder.Append($"<div class=\"code-container line-numbers\" style=\"counter-reset: line {value.LineNumber}\">");
            builder.Append("<code>");
            foreach (CodeReportLine line in value.Lines)
            {
                // Highlighted lines get one extra class; both branches encode the content the same
                // way.
                if (line.Highlighted)
                {
                    builder.Append($"<span class=\"code-line highlighted-line\">{htmlEncoder.Encode(line.Content)}</span>");
                }
                else
                {
                    builder.Append($"<span class=\"code-line\">{htmlEncoder.Encode(line.Content)}</span>");
                }
            }
            builder.Append("</code>");
            builder.Append("</div>");
        }
        else
        {
            builder.Append("<div class=\"code-container\">");
            builder.Append($"<code>{localizer.StatisticsTab_WReport_Table_NoCodeFragment}</code>");
            builder.Append("</div>");
        }

        builder.Append("</td>");
        builder.Append("</tr>");

        builder.Append("</tbody>");
        builder.Append("</table>");

        // The table appears only when the warning has a DbId and a non-empty comment list for it;
        // a null comments dictionary makes the null-conditional yield null, which fails the ==
        // true test.
        if (warning.DbId != null && comments?.TryGetValue(warning.DbId, out List<WarningCommentAction> warningComments) == true && warningComments.Count > 0)
        {
            builder.Append("<table class=\"comments-table\">");
            builder.Append("<thead>");
            builder.Append($"<th class=\"comments-table-author-header\">{localizer.Author} ({localizer.Date.ToLower()})</th>");
            builder.Append($"<th>{localizer.Comment}</th>");
            builder.Append("</thead>");

            builder.Append("<tbody>");
            // Newest comments come first.
            foreach (WarningCommentAction comment in warningComments.OrderByDescending(a => a.Date))
            {
                builder.Append("<tr>");
                builder.Append("<td class=\"comment-author-cell\">");
                builder.Append("<div class=\"comment-author-cell-inner-container\">");
                builder.Append($"<div>{htmlEncoder.Encode(comment.Author ?? string.Empty)}</div>");
                // The date is first passed through the user container and then formatted with the
                // user's culture.
                builder.Append($"<div class=\"comment-author-cell-date\">({AtlasUtils.DateToDayMonthYearHourMinute(userContainer.GetUserDate(comment.Date, false), userContainer.CultureInfo)})</div>");
                builder.Append("</div>");
                builder.Append("</td>");
                builder.Append($"<td class=\"comment-text-cell\">{htmlEncoder.Encode(comment.ToString(localizer))}</td>");
                builder.Append("</tr>");
            }
            builder.Append("</tbody>");

            builder.Append("</table>");
        }

        builder.Append("</div>");

        return builder.ToString();
    }

    private static string GetWarningFileAndLine(AtlasWarning warning, GridCategoryType category, IReportStateContainer reportStateContainer)
    {
        AtlasWarningPosition pos = warning.Positions.FirstOrDefault();
        if (pos == null)
        {
            return string.Empty;
        }

        // A null or empty severity drops the parenthesized suffix.
        string severity = warning.GetSASTValueByFilterCategory(category);
        if (string.IsNullOrEmpty(severity))
        {
            return $"{pos.GetNormalizedFilePath(reportStateContainer.GetCurrentSourceTreeRoot(), reportStateContainer.GetCurrentBasePath(), true, reportStateContainer.IsPVSMapLoaded)}:{pos.LineNumber}";
        }

        return $"{pos.GetNormalizedFilePath(reportStateContainer.GetCurrentSourceTreeRoot(), reportStateContainer.GetCurrentBasePath(), true, reportStateContainer.IsPVSMapLoaded)}:{pos.LineNumber} ({severity})";
    }
}
