/*
 * Builds the HTML contents page of a warnings report from warnings grouped under string keys: a
 * localized heading, then a list with one link per group, sorted by key, that points at the key as
 * an anchor and shows the group's warning count.
 */
using System.Linq;
using System.Text;
using System.Collections.Generic;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public static class WarningsReportContents
{
    public static string GetContentsTable(Dictionary<string, List<AtlasWarning>> dict, AtlasLocalizationProvider localizer)
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("<div class=\"page contents-page\">");
        builder.Append($"<h1 style=\"margin-top: 0\">{localizer.StatisticsTab_WReport_Contents}</h1>");

        builder.Append("<div class=\"contents-list\">");

        builder.Append("<ul>");
        // OrderBy on string keys uses the default culture-aware comparer; an empty dictionary
        // yields an empty list under the heading.
        foreach (KeyValuePair<string, List<AtlasWarning>> item in dict.OrderBy(w => w.Key))
        {
            builder.Append("<li>");
            // For example key V501 with 3 warnings gives a link to #V501 reading the localized
            // word, V501 and (3); it works only if that group's section carries the same id.
            builder.Append($"<a href=\"#{item.Key}\">{localizer.StatisticsTab_WReport_Warnings} {item.Key} ({item.Value.Count})</a>");
            builder.Append("</li>");
        }
        builder.Append("</ul>");

        builder.Append("</div>");

        builder.Append("</div>");

        return builder.ToString();
    }
}
