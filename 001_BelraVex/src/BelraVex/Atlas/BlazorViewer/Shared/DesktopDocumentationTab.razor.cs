/*
 * Shows documentation for the code held by a documentation tab. When parameters are set and the
 * tab is not yet processed, ProcessTab fills its TabInfo synchronously from the documentation
 * storage in the user's language, but only if the code parses as a diagnostic code. Rendering
 * shows an indeterminate spinner until the tab's Processed flag is set. It then shows an optional
 * link to the online docs, followed by either the stored HTML or a localized message built from
 * the code.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using System;
using System.Threading.Tasks;
using UIUtils = BelraVex.Atlas.AtlasUILibrary.UIUtils;

namespace BelraVex.Atlas.BlazorViewer.Shared
{
    public class DesktopDocumentationTab : DocumentationTabBase
    {
        [Inject]
        private AtlasLocalizationProvider localizer { get; set; }

        [Inject]
        private DocumentationStorage documentationStorage { get; set; }

        [Inject]
        private IUserContainer userContainer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The explicit comparison with true also sends a null Tab to the spinner branch.
            if (Tab?.Processed == true)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "tabindex", "0");
                builder.AddAttribute(2, "class", "docs-diagnostic");

                // A URL is set only for codes that parsed as diagnostics, so other codes get no
                // online link.
                if (!string.IsNullOrEmpty(Tab.TabInfo?.Url))
                {
                    builder.OpenComponent<MudText>(3);
                    builder.AddComponentParameter(4, "Typo", Typo.body1);
                    builder.AddAttribute(5, "ChildContent", (RenderFragment)(textContent =>
                    {
                        textContent.AddContent(6, localizer.ReportTab_CodeEditor_Tabs_Docs_OnlineDocs);
                        textContent.AddContent(7, " ");
                        textContent.OpenComponent<MudLink>(8);
                        textContent.AddComponentParameter(9, "Class", "bold-text");
                        textContent.AddComponentParameter(10, "Href", Tab.TabInfo.Url);
                        textContent.AddComponentParameter(11, "Typo", Typo.inherit);
                        textContent.AddComponentParameter(12, "Target", "_blank");
                        textContent.AddAttribute(13, "ChildContent", (RenderFragment)(linkContent =>
                        {
                            linkContent.AddContent(14, Tab.Code);
                        }));
                        textContent.CloseComponent();
                    }));
                    builder.CloseComponent();
                }

                // The else branch covers both a null TabInfo (the code did not parse) and a parsed
                // code whose HTML was empty.
                if (!string.IsNullOrEmpty(Tab?.TabInfo?.Html))
                {
                    // MarkupString inserts the stored HTML as markup rather than as encoded text.
                    builder.AddContent(15, new MarkupString(Tab.TabInfo.Html));
                }
                else
                {
                    builder.OpenComponent<MudText>(16);
                    builder.AddComponentParameter(17, "Class", "bold-text fade-area");
                    builder.AddAttribute(18, "ChildContent", (RenderFragment)(textContent =>
                    {
                        // Tab.Code is passed as the format argument of the localized message.
                        textContent.AddContent(19, string.Format(localizer.ReportTab_CodeEditor_Tabs_Docs_FindError, Tab.Code));
                    }));
                    builder.CloseComponent();
                }

                builder.CloseElement();
                // The return stops the spinner from being appended after the finished content.
                return;
            }

            builder.OpenComponent<MudProgressCircular>(20);
            builder.AddComponentParameter(21, "Class", "align-self-center");
            builder.AddComponentParameter(22, "Color", Color.Primary);
            builder.AddComponentParameter(23, "Size", Size.Medium);
            builder.AddComponentParameter(24, "Indeterminate", true);
            builder.CloseComponent();
        }

        protected async override Task OnParametersSetAsync()
        {
            if (Tab is null) return;

            // The Processed flag limits processing to once per tab, even though this method runs
            // on every parameter update.
            if (!Tab.Processed)
            {
                await ProcessTab(Tab);
            }
        }

        public override Task ProcessTab(DocsEditorTab tab)
        {
            DocTabInfo tabInfo = null;

            // Only whether the parse succeeds matters here, so the parsed value is discarded.
            if (UIUtils.TryParseDiagnosticCode(tab.Code, out _))
            {
                string html = ReportStateContainer.GetDiagnosticHtml(documentationStorage, userContainer.Language, tab.Code);

                tabInfo = new DocTabInfo
                {
                    Url = UIUtils.GetEVBENORSiteDiagnosticDocsUrl(tab.Code, userContainer.Language),
                    Html = html
                };

                // Description and Internal change only when HTML was found. A parsed code without
                // HTML keeps its URL, so the view shows the link above the message built from the
                // code.
                if (!string.IsNullOrEmpty(html))
                {
                    tab.Description = UIUtils.ParseTitleFromHtml(html);
                    tab.Internal = true;
                }
            }

            // If the parse failed, tabInfo stays null, and neither the link nor the HTML renders.
            tab.TabInfo = tabInfo;
            tab.Processed = true;
            // All the work above is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }
    }
}
