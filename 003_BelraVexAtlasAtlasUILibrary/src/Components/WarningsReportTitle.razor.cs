/*
 * Builds, by hand in BuildRenderTree, the title page of a printable A4 warnings report. The page
 * has a style block, a header that links to a site and shows logo images, a centered block with
 * the report name and percentage breakdowns of the warnings by status and by severity, and a
 * footer with category, count, creation date and version. OnInitializedAsync computes both
 * percentage dictionaries from the Warnings parameter and only then clears the loading flag, and
 * rendering stays empty until it does. BuildRenderTree, RenderHeader, RenderContent and
 * RenderFooter write into one builder and share one sequence-number space from 0 to 96, each
 * helper owning its own range. The style text is spliced from two constant CSS fragments around a
 * localized page-counter expression.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Hosting;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Components
{
    public class WarningsReportTitle : ComponentBase
    {
        private const string PageStylesBeforeCounter = "@page {\r\n        size: A4;\r\n        margin: 0;\r\n        background: white;\r\n        }\r\n\r\n        h1, h2, h3 {\r\n        margin-top: 12px;\r\n        margin-bottom: 12px;\r\n        page-break-after: avoid;\r\n        text-align: center;\r\n        }\r\n\r\n        h1 {\r\n        margin-bottom: 5mm;\r\n        font-size: 16pt;\r\n        }\r\n\r\n        body {\r\n        margin: 0;\r\n        padding: 0;\r\n        background-color: #f5f5f5;\r\n        font-family: 'Times New Roman', Times, serif;\r\n        font-size: 12pt;\r\n        line-height: 1.5;\r\n        color: #333;\r\n        counter-reset: page;\r\n        }\r\n        * {\r\n        line-height: inherit;\r\n        }\r\n\r\n        .page {\r\n        width: 210mm;\r\n        height: 297mm;\r\n\r\n        margin: 10mm auto;\r\n        padding: 0;\r\n\r\n        background: white;\r\n        box-shadow: 0 0 10px rgba(0,0,0,0.1);\r\n        box-sizing: border-box;\r\n        position: relative;\r\n        }\r\n        .title-page {\r\n        display: flex;\r\n        flex-direction: column;\r\n        padding-left: 15mm;\r\n        padding-right: 15mm;\r\n        padding-top: 40mm;\r\n        padding-bottom: 40mm;\r\n        }\r\n        .header {\r\n        position: absolute;\r\n        top: 0;\r\n        left: 0;\r\n        width: 100%;\r\n        height: 39mm;\r\n        z-index: 1;\r\n        background: #f2f2f9;\r\n        color: inherit;\r\n        text-decoration: none;\r\n        box-shadow: 0 2px 0 0 lightgray;\r\n        }\r\n        .header-company-logo-unicorn {\r\n        left: 9mm;\r\n        bottom: -34px;\r\n        position: absolute;\r\n        height: 120%;\r\n        }\r\n        .header-company-info {\r\n        position: absolute;\r\n        right: 20mm;\r\n        bottom: 3mm;\r\n\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: center;\r\n        }\r\n        .header-company-info > .company-name {\r\n        font-size: 24px;\r\n        margin-bottom: -4px;\r\n        }\r\n        .header-company-info > .company-site-container {\r\n        border: 1px solid black;\r\n        opacity: .5;\r\n        border-radius: 4px;\r\n        display: flex;\r\n        flex-direction: row;\r\n        }\r\n        .header-company-info > .company-site-container > .company-site-logo {\r\n        width: 8mm;\r\n        height: auto;\r\n        border-right: 1px solid black;\r\n        opacity: .7;\r\n        }\r\n        .header-company-info > .company-site-container > .company-site {\r\n        padding-left: 8px;\r\n        padding-right: 8px;\r\n        font-size: 20px;\r\n        white-space: nowrap;\r\n        }\r\n        .content {\r\n        flex: 1;\r\n        display: flex;\r\n        flex-direction: column;\r\n\r\n        align-items: center;\r\n        justify-content: center;\r\n        padding: 0 10mm 10mm;\r\n        z-index: 2;\r\n\r\n        box-sizing: border-box;\r\n        }\r\n        .footer {\r\n        height: 39mm;\r\n        position: absolute;\r\n        bottom: 0;\r\n        left: 0;\r\n        width: 100%;\r\n        z-index: 1;\r\n        background: #f2f2f9;\r\n        box-shadow: 0px -2px 0px 0px lightgray;\r\n        }\r\n        .footer .footer-grid {\r\n        display: flex;\r\n        flex-direction: row;\r\n        justify-content: space-between;\r\n        height: 100%;\r\n        align-items: center;\r\n        width: 90%;\r\n        margin: 0 auto;\r\n        }\r\n        .footer-grid > .footer-column {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 16px;\r\n        }\r\n        .footer-grid > .footer-column > p {\r\n        margin: 0px;\r\n        }\r\n\r\n        .legend {\r\n        display: flex;\r\n        flex-wrap: wrap;\r\n        gap: 15px;\r\n        justify-content: center;\r\n        }\r\n        .legend-item {\r\n        display: flex;\r\n        align-items: center;\r\n        gap: 8px;\r\n        padding: 8px 12px;\r\n        background: #f8f9fa;\r\n        border-radius: 6px;\r\n        transition: background 0.3s;\r\n        }\r\n        .legend-item:hover {\r\n        background: #e9ecef;\r\n        }\r\n        .color-box {\r\n        width: 20px;\r\n        height: 20px;\r\n        border-radius: 4px;\r\n        }\r\n\r\n        .contents-page {\r\n        padding-top: 15mm;\r\n        height: auto;\r\n        }\r\n        .contents-list {\r\n        display: flex;\r\n        padding-left: 15mm;\r\n        flex-direction: column;\r\n        }\r\n        .contents-list > ul {\r\n        padding-inline-start: 0px;\r\n        }\r\n        .diagnostic-group-title {\r\n        margin-top: 15mm;\r\n        }\r\n        .diagnostic-group {\r\n        break-inside: avoid;\r\n        break-before: page;\r\n        width: 100%;\r\n        }\r\n\r\n        .warnings-page {\r\n        page-break-before: always;\r\n        height: auto !important;\r\n        }\r\n        .warning-table-container::before {\r\n        content: '';\r\n        display: block;\r\n        height: 10mm;\r\n        }\r\n        .warning-table-container {\r\n        break-inside: avoid;\r\n        width: 100%;\r\n        }\r\n        .warning-table-container > .warning-table,\r\n        .warning-table-container > .comments-table {\r\n        width: 100%;\r\n        border-collapse: collapse;\r\n        }\r\n        .warning-table th,\r\n        .comments-table th {\r\n        color: white;\r\n        background-color: #3498db;\r\n        padding: 2px;\r\n        text-align: center;\r\n        border: 1px solid #3498db;\r\n        }\r\n        .warning-table th:first-child,\r\n        .comments-table th:first-child {\r\n        border-right: 2px solid white;\r\n        }\r\n        .warning-table td,\r\n        .comments-table td {\r\n        padding: 4px;\r\n        background-color: white;\r\n        text-align: left;\r\n        word-break: break-word;\r\n        white-space: wrap;\r\n        border: 1px solid #3498db;\r\n        }\r\n        .comments-table .comments-table-author-header {\r\n        white-space: nowrap !important;\r\n        width: 1% !important;\r\n        }\r\n        .warning-status-cell {\r\n        text-align: center !important;\r\n        white-space: nowrap !important;\r\n        }\r\n        .comment-author-cell {\r\n        line-height: 1.1em !important;\r\n        }\r\n        .comment-author-cell .comment-author-cell-inner-container {\r\n        display: flex;\r\n        flex-direction: column;\r\n        text-align: center;\r\n        }\r\n        .comment-author-cell .comment-author-cell-date {\r\n        white-space: nowrap !important;\r\n        }\r\n        .comment-text-cell {\r\n        line-height: 1em !important;\r\n        vertical-align: top !important;\r\n        white-space: pre-wrap !important;\r\n        }\r\n\r\n        .code-container {\r\n        background: #f5f5f5;\r\n        border: 1px solid #ddd;\r\n        border-radius: 4px;\r\n        padding: 1px;\r\n        font-family: 'Consolas', 'Monaco', monospace;\r\n        font-size: 12px;\r\n        line-height: 0.9;\r\n        overflow-x: auto;\r\n        overflow-y: hidden;\r\n        word-wrap: break-word;\r\n        }\r\n        .code-container pre {\r\n        background-color: #f5f5f5;\r\n        padding: 15px;\r\n        margin: 0;\r\n        border-radius: 4px;\r\n        font-family: 'Courier New', monospace;\r\n        text-align: left;\r\n        }\r\n        .code-container.line-numbers .code-line {\r\n        display: block;\r\n        position: relative;\r\n        padding-left: 3.5em !important;\r\n        min-height: 1.1em;\r\n        white-space: pre-wrap;\r\n        }\r\n        .code-container.line-numbers .code-line:before {\r\n        counter-increment: line;\r\n        content: counter(line);\r\n        position: absolute;\r\n        left: 1em;\r\n        color: #999;\r\n        }\r\n        .code-container.line-numbers .highlighted-line {\r\n        background-color: #fffacd;\r\n        padding: 2px 10px;\r\n        }\r\n        .code-container.line-numbers .highlighted-line:before {\r\n        color: #333 !important;\r\n        }\r\n\r\n        /* Стили для печати */\r\n        @media print {\r\n        body {\r\n        background: white;\r\n        }\r\n\r\n        .page {\r\n        margin: 0;\r\n        box-shadow: none;\r\n        }\r\n\r\n        @page {\r\n        margin-bottom: 30px;\r\n        @bottom-center {\r\n        content: ";

        private const string PageStylesAfterCounter = ";\r\n        font-size: 14px;\r\n        color: #666;\r\n        }\r\n        }\r\n        @page:first {\r\n        margin-bottom: 0px !important;\r\n        }\r\n        }\r\n    ";

        /// <summary>
        /// Supplies the UI language (site link and site name), the conversion of the current time
        /// into the user's date, and the culture used to format that date.
        /// </summary>
        [Inject] private IUserContainer userContainer { get; set; } = default!;

        /// <summary>
        /// Source of every visible label, the format strings for the count, date and version lines,
        /// and the two words around the page counters.
        /// </summary>
        [Inject] private AtlasLocalizationProvider localizer { get; set; } = default!;

        /// <summary>
        /// Passed with a wwwroot image path to UIUtils.WWWRootImageToBase64 to produce each img
        /// src.
        /// </summary>
        [Inject] private IWebHostEnvironment webHost { get; set; } = default!;


        /// <summary>
        /// Only the file-name part of its current display value is shown, in the h2 under the main
        /// title.
        /// </summary>
        [Parameter, EditorRequired]
        public IReportStateContainer ReportStateContainer { get; set; } = default!;

        /// <summary>
        /// Read twice: in OnInitializedAsync for both percentage breakdowns, and at every render
        /// for the count in the footer. The breakdowns are computed only during initialization.
        /// </summary>
        [Parameter, EditorRequired]
        public List<AtlasWarning> Warnings { get; set; } = default!;

        /// <summary>
        /// Shown only in the footer, through the localizer's category-type text.
        /// </summary>
        [Parameter, EditorRequired]
        public GridCategoryType Category { get; set; } = default!;

        /// <summary>
        /// Percentage of Warnings per status, rounded to two decimals. It holds one entry for every
        /// status in UIConsts.ViewStatusOptions, including statuses with no warnings, which get 0.
        /// </summary>
        private Dictionary<WarningStatusType, double> warningsByStatus = [];

        /// <summary>
        /// Same as warningsByStatus but keyed by every value of WarningSeverityType, so the
        /// severity legend lists all severities, even those at 0%.
        /// </summary>
        private Dictionary<WarningSeverityType, double> warningsBySeverity = [];

        /// <summary>
        /// Cleared at the end of OnInitializedAsync, after both dictionaries are filled.
        /// </summary>
        private bool loading = true;

        /// <summary>
        /// Sequence numbers must stay constant and ascending along the code path, because the
        /// diffing matches frames by them. Numbers inside the legend loops repeat on each
        /// iteration, which is allowed since they mark a source position. New frames need numbers
        /// that no other helper uses.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Renders an empty tree while the dictionaries may still be unfilled.
            if (loading)
            {
                return;
            }

            builder.AddMarkupContent(0, "<meta charset=\"UTF-8\">");
            builder.OpenElement(1, "style");
            builder.AddMarkupContent(2, PageStylesBeforeCounter);
            // The MarkupString overload inserts the text unencoded, so the double quotes around
            // the localized words reach the CSS as real string delimiters.
            builder.AddContent(3, GetPrintPageCssContent());
            builder.AddMarkupContent(4, PageStylesAfterCounter);
            builder.CloseElement();

            builder.OpenElement(5, "div");
            // Both classes apply: "page" gives the fixed 210x297mm sheet and "title-page" the flex
            // column with padding that keeps content clear of the 39mm header and footer.
            builder.AddAttribute(6, "class", "page title-page");
            RenderHeader(builder);
            // Whitespace markup between the three sections, placed at sequence numbers between the
            // helpers' ranges (7–28, 30–71, 73–96).
            builder.AddMarkupContent(29, "\r\n        ");
            RenderContent(builder);
            builder.AddMarkupContent(72, "\r\n        ");
            RenderFooter(builder);
            builder.CloseElement();
        }

        /// <summary>
        /// Writes frames 7–28: one anchor with class "header" that wraps the logo and the
        /// company-info block, so the whole header band links to the language-dependent site URL.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "a");
            builder.AddAttribute(8, "href", UIUtils.GetEVBENORSiteUrl(userContainer.Language));
            builder.AddAttribute(9, "class", "header");

            builder.OpenElement(10, "img");
            // The src is whatever UIUtils.WWWRootImageToBase64 returns for the logo path, read
            // through webHost; the second logo at frame 24 uses the same call.
            builder.AddAttribute(11, "src", UIUtils.WWWRootImageToBase64(webHost, UIConsts.LogoUnicornPath));
            builder.AddAttribute(12, "class", "header-company-logo-unicorn");
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n            ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "header-company-info");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "company-name");
            builder.AddContent(18, localizer.StatisticsTab_WReport_Header_CompanyName);
            builder.CloseElement();
            builder.AddMarkupContent(19, "\r\n                ");

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "company-site-container");
            builder.OpenElement(22, "img");
            builder.AddAttribute(23, "class", "company-site-logo");
            builder.AddAttribute(24, "src", UIUtils.WWWRootImageToBase64(webHost, UIConsts.LogoWWWPath));
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n                    ");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "company-site");
            // Text is chosen by the same userContainer.Language that chose the anchor's href, so
            // the link and its visible site name match.
            builder.AddContent(28, GetSiteName());
            builder.CloseElement();
            // Closes company-site-container; the next two closes end header-company-info and then
            // the anchor, in reverse order of opening.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Writes frames 30–71: the uppercase title, the report file name and the two legends, each
        /// legend sorted by descending percentage.
        /// </summary>
        private void RenderContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "content");

            builder.OpenElement(32, "h1");
            builder.AddAttribute(33, "style", "text-transform: uppercase;");
            builder.AddContent(34, localizer.StatisticsTab_WReport_Header);
            builder.CloseElement();
            builder.AddMarkupContent(35, "\r\n            ");

            builder.OpenElement(36, "h2");
            // Path.GetFileName drops any directory part, so a full path shows as its file name
            // alone; a value without separators is shown unchanged.
            builder.AddContent(37, Path.GetFileName(ReportStateContainer.GetCurrentPVSReportDisplayValue()));
            builder.CloseElement();
            builder.AddMarkupContent(38, "\r\n            ");

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "style", "display: flex; flex-direction: column");
            builder.OpenElement(41, "h2");
            builder.AddAttribute(42, "style", "color: #3498db;");
            builder.AddContent(43, localizer.StatisticsTab_WReport_Statuses);
            builder.CloseElement();
            builder.AddMarkupContent(44, "\r\n                ");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "legend");
            // Highest share comes first. LINQ ordering is stable, so equal percentages, for
            // example several 0% statuses, keep the order in which the dictionary enumerates them.
            foreach (var statusEntry in warningsByStatus.OrderByDescending(p => p.Value))
            {
                builder.OpenElement(47, "div");
                builder.AddAttribute(48, "class", "legend-item");
                builder.OpenElement(49, "span");
                builder.AddContent(50, localizer.GetLocalizedWarningStatusType(statusEntry.Key));
                builder.AddContent(51, " ");
                // The double is formatted with the current culture. For example, 1 warning of 3 is
                // stored as 33.33 and shows as "(33.33%)"; a status with no warnings shows "(0%)".
                builder.AddContent(52, $"({statusEntry.Value}%)");
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the legend div, then the status column; the severity column below repeats the
            // same structure.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(53, "\r\n            ");

            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "style", "display: flex; flex-direction: column");
            builder.OpenElement(56, "h2");
            builder.AddAttribute(57, "style", "color: #3498db;");
            builder.AddContent(58, localizer.WarningSeverity);
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n                ");
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "legend");
            foreach (var severityEntry in warningsBySeverity.OrderByDescending(p => p.Value))
            {
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "legend-item");
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "color-box");
                // Each severity gets a small square whose inline background color comes from
                // UIUtils.GetSeverityColor for that severity.
                builder.AddAttribute(66, "style", "background-color: " + UIUtils.GetSeverityColor(severityEntry.Key));
                builder.CloseElement();
                builder.AddMarkupContent(67, "\r\n                            ");
                builder.OpenElement(68, "span");
                builder.AddContent(69, localizer.GetLocalizedWarningSeverityType(severityEntry.Key));
                builder.AddContent(70, " ");
                builder.AddContent(71, $"({severityEntry.Value}%)");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // Closes the "content" div opened at frame 30.
            builder.CloseElement();
        }

        /// <summary>
        /// Writes frames 73–96: a footer band split into two footer-column divs spread apart by
        /// flex space-between.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            builder.OpenElement(73, "div");
            builder.AddAttribute(74, "class", "footer");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "footer-grid");

            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "footer-column");
            builder.OpenElement(79, "p");
            builder.AddContent(80, localizer.WarningCategory);
            builder.AddContent(81, ": ");
            builder.AddContent(82, localizer.GetLocalizedWarningCategoryType(Category));
            builder.CloseElement();
            builder.AddMarkupContent(83, "\r\n                    ");
            builder.OpenElement(84, "p");
            // The localized format string receives Warnings.Count as argument {0}, read at render
            // time rather than during initialization.
            builder.AddContent(85, string.Format(localizer.StatisticsTab_WReport_WarningsNumber, Warnings.Count));
            builder.CloseElement();
            builder.AddMarkupContent(86, "\r\n                    ");
            builder.OpenElement(87, "p");
            // The date is taken fresh on each render: DateTime.UtcNow is converted through
            // userContainer.GetUserDate, then formatted as day, month and year with the user's
            // CultureInfo.
            var creationDate = AtlasUtils.DateToDayMonthYear(userContainer.GetUserDate(DateTime.UtcNow, false), userContainer.CultureInfo);
            builder.AddContent(88, string.Format(localizer.StatisticsTab_WReport_CreationDate, creationDate));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(89, "\r\n                ");

            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "footer-column");
            builder.OpenElement(92, "p");
            // The format string receives two arguments: the assembly title as {0} and the
            // informational version as {1}.
            builder.AddContent(93, string.Format(localizer.StatisticsTab_WReport_Version_Viewer, AppVersion.AssemblyTitle, AppVersion.AssemblyInformationalVersion));
            builder.CloseElement();
            builder.AddMarkupContent(94, "\r\n                    ");
            // Two transparent placeholder paragraphs give this column three paragraphs, like the
            // left one. Because the grid centers both columns vertically, their lines then fall on
            // the same rows.
            builder.AddMarkupContent(95, "<p style=\"opacity: 0\">.</p>\r\n                    ");
            builder.AddMarkupContent(96, "<p style=\"opacity: 0\">.</p>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Contains no await, so it runs to completion synchronously. It groups the warnings once,
        /// fills both dictionaries from those groups, and then enables rendering.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Groups keyed by status; a status that no warning has gets no key, which TryGetValue
            // below treats as 0%.
            var warningsByStatusInternal = Warnings
               .GroupBy(w => w.Status)
               .ToDictionary(g => g.Key, g => g);

            var warningsBySeverityInternal = Warnings
               .GroupBy(w => w.Severity)
               .ToDictionary(g => g.Key, g => g);

            // Walks the fixed status list rather than the groups. Every listed status therefore
            // appears, and warnings whose status is not in the list count toward no entry, so the
            // shown percentages can sum to less than 100. A repeated status in the list would make
            // Add throw.
            foreach (var status in UIConsts.ViewStatusOptions)
            {
                double statusPercent = 0;

                // With an empty Warnings list every status stays at 0 and no division happens.
                if (Warnings.Count > 0 && warningsByStatusInternal.TryGetValue(status, out var gByStatus))
                {
                    // The cast to double comes before the division; integer division would
                    // truncate every share below 100% to 0. For example, 3 of 8 gives 0.375 * 100
                    // = 37.5, and 2 of 3 gives 66.666… rounded to 66.67.
                    statusPercent = Math.Round((double)gByStatus.Count() / Warnings.Count * 100, 2);
                }

                warningsByStatus.Add(status, statusPercent);
            }

            // Enum.GetValues yields every declared severity, so severities that no warning has
            // still get a 0% entry.
            foreach (var severity in Enum.GetValues<WarningSeverityType>())
            {
                double severityPercent = 0;

                if (Warnings.Count > 0 && warningsBySeverityInternal.TryGetValue(severity, out var gBySeverity))
                {
                    // Same calculation as for statuses: for example, 1 of 4 warnings with one
                    // severity gives 25.
                    severityPercent = Math.Round((double)gBySeverity.Count() / Warnings.Count * 100, 2);
                }

                warningsBySeverity.Add(severity, severityPercent);
            }

            // Set only after both dictionaries are complete, since BuildRenderTree returns nothing
            // while it is true.
            loading = false;
        }

        /// <summary>
        /// Returns one of two fixed site names: one when the language is AppLanguageType.Ru, the
        /// other for every other language.
        /// </summary>
        private string GetSiteName()
        {
            return userContainer.Language == AppLanguageType.Ru ? "codecheck-vendor-ru.example" : "codecheck-vendor.example";
        }

        /// <summary>
        /// Produces a CSS content value of the form "p1 " counter(page) " p2 " counter(pages). If
        /// p1 were "Page" and p2 "of", page 2 of 5 would print "Page 2 of 5". The page counter is
        /// reset on body by the preceding CSS.
        /// </summary>
        private MarkupString GetPrintPageCssContent()
        {
            return new MarkupString($"\"{localizer.StatisticsTab_WReport_Page_p1} \" counter(page) \" {localizer.StatisticsTab_WReport_Page_p2} \" counter(pages)");
        }
    }
}
