/*
 * Builds, with hand-written render tree code, a MudBlazor dialog that reports report files and
 * source files that saving could not find. BuildRenderTree hands MudDialog two fragments:
 * RenderContent, which lists the converted count, the base path and source tree root when
 * relevant, and the missing paths; and RenderActions, which offers Cancel and Continue. When
 * source files are missing, it also offers Edit buttons for the source tree root and base path.
 * AddText and AddButton put each MudText or MudButton in its own region, so callers can reuse
 * sequence numbers freely. The Edit buttons ask viewerUserContainer to highlight a setting and
 * then cancel the dialog, while Continue closes it normally.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.BlazorViewer.Interfaces.Services;

namespace BelraVex.Atlas.BlazorViewer.Shared
{
    /// <summary>
    /// The totals are passed separately from the path lists because RenderPathList compares the
    /// total, not the list length, against the display cap. So a list may hold fewer entries than
    /// its total.
    /// </summary>
    public class EVBENORLogSavingFilesNotFound : ComponentBase
    {
        /// <summary>
        /// Passed as HtmlTag so that each summary line renders as an li element inside the indented
        /// stack.
        /// </summary>
        const string ListItemTag = "li";

        /// <summary>
        /// Cascaded dialog instance.
        /// </summary>
        [CascadingParameter]
        public IMudDialogInstance Dialog { get; set; }

        /// <summary>
        /// User state of the report parsed.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public IReportStateContainer ReportStateContainer { get; set; }

        /// <summary>
        /// Paths to report files, which were not found in the saving directory.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public List<string> ErrorPaths { get; set; }

        /// <summary>
        /// Paths to the sources of report files, which were not found in the saving directory.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public List<string> ErrorSTRPaths { get; set; }

        /// <summary>
        /// Count of errored report paths.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public int TotalErrorPathsCount { get; set; }

        /// <summary>
        /// Count of errored report source files.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public int TotalErrorSTRPathsCount { get; set; }

        /// <summary>
        /// Count of correct report source files.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public int OkPathsCount { get; set; }

        /// <summary>
        /// Supplies every visible string in the dialog, including the button captions and the
        /// setting names.
        /// </summary>
        [Inject]
        private AtlasLocalizationProvider localizer { get; set; }

        /// <summary>
        /// Receives the highlight requests made by the Edit buttons before the dialog is cancelled.
        /// </summary>
        [Inject]
        private IViewerUserContainer viewerUserContainer { get; set; }

        /// <summary>
        /// The method groups convert to RenderFragment delegates, so MudDialog renders them lazily
        /// inside its own content and action areas.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment content = RenderContent;
            RenderFragment actions = RenderActions;

            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "Class", "wide-dialog");
            // Backdrop clicks are bound to an empty callback, so the only handlers this component
            // supplies for leaving the dialog are the buttons built in RenderActions.
            builder.AddComponentParameter(2, "OnBackdropClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
            builder.AddComponentParameter(3, "DialogContent", content);
            builder.AddComponentParameter(4, "DialogActions", actions);
            builder.CloseComponent();
        }

        void RenderContent(RenderTreeBuilder builder)
        {
            RenderFragment summary = RenderSummary;

            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Class", "mt-3");
            builder.AddComponentParameter(2, "ChildContent", summary);
            builder.CloseComponent();
        }

        /// <summary>
        /// The title uses sequence 0 and the stack uses 1 to 3. There is no clash because AddText
        /// wraps its MudText in a region opened at the given sequence.
        /// </summary>
        void RenderSummary(RenderTreeBuilder builder)
        {
            AddText(builder, 0, b => b.AddContent(0, localizer.EVBENORMap_Saving_Dialog_FilesNotFound_Title));

            RenderFragment items = RenderSummaryItems;

            builder.OpenComponent<MudStack>(1);
            builder.AddComponentParameter(2, "Class", "ml-6");
            builder.AddComponentParameter(3, "ChildContent", items);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each optional item keeps a fixed sequence number, 0 to 4, whether or not the items
        /// before it render. For example, with base path disabled, no missing sources and three
        /// missing files, only sequences 0 and 3 are emitted, and the diff still matches them
        /// correctly.
        /// </summary>
        void RenderSummaryItems(RenderTreeBuilder builder)
        {
            AddText(builder, 0, b =>
            {
                b.AddContent(0, localizer.EVBENORMap_Saving_Dialog_FilesNotFound_Converted);
                b.AddContent(1, " ");
                b.AddContent(2, OkPathsCount);
            }, htmlTag: ListItemTag);

            // The base path line appears only when the report state has base path support enabled.
            if ( ReportStateContainer.BasePathEnabled ) {
                AddText(builder, 1,
                        b => RenderLabeledValue(b, localizer.BasePath, ReportStateContainer.GetCurrentBasePath()),
                        htmlTag: ListItemTag);
            }

            // The source tree root is shown only when some source files are missing. This is the
            // same condition that adds the missing-source list below and the Edit group in
            // RenderActions.
            if ( TotalErrorSTRPathsCount > 0 ) {
                AddText(builder, 2,
                        b => RenderLabeledValue(b, localizer.SourceTreeRoot, ReportStateContainer.GetCurrentSourceTreeRoot()),
                        htmlTag: ListItemTag);
            }

            if ( TotalErrorPathsCount > 0 ) {
                AddText(builder, 3, b => RenderPathList(b, title =>
                {
                    title.AddContent(0, localizer.EVBENORMap_Saving_Dialog_FilesNotFound_MissingFiles);
                    title.AddContent(1, " ");
                    title.AddContent(2, TotalErrorPathsCount);
                }, ErrorPaths, TotalErrorPathsCount), htmlTag: ListItemTag);
            }

            if ( TotalErrorSTRPathsCount > 0 ) {
                AddText(builder, 4, b => RenderPathList(b, title =>
                {
                    title.AddContent(0, localizer.SourceTreeRoot);
                    title.AddContent(1, " ");
                    title.AddContent(2, localizer.EVBENORMap_Saving_Dialog_FilesNotFound_MissingSTR);
                    title.AddContent(3, " ");
                    title.AddContent(4, TotalErrorSTRPathsCount);
                }, ErrorSTRPaths, TotalErrorSTRPathsCount), htmlTag: ListItemTag);
            }
        }

        /// <summary>
        /// Writes the label plus ": " in body1 and the value in bold caption, both inline, so they
        /// share one line inside the parent list item.
        /// </summary>
        static void RenderLabeledValue(RenderTreeBuilder builder, string label, string value)
        {
            AddText(builder, 0, b =>
            {
                b.AddContent(0, label);
                b.AddContent(1, ": ");
            }, Typo.body1, inline: true);

            AddText(builder, 1, b => b.AddContent(0, value), Typo.caption, cssClass: "bold-text", inline: true);
        }

        /// <summary>
        /// Renders the title, then one caption per path, inside a tightly spaced stack. Every path
        /// entry reuses sequence 1, which works because each AddText call opens its own region.
        /// Without keys, entries are diffed by position.
        /// </summary>
        static void RenderPathList(RenderTreeBuilder builder, RenderFragment title, List<string> paths, int totalCount)
        {
            RenderFragment content = b =>
            {
                AddText(b, 0, title, Typo.body1);

                foreach ( string path in paths ) {
                    AddText(b, 1, p => p.AddContent(0, path), Typo.caption);
                }

                // The ellipsis depends on the reported total, not on the list length. A total one
                // above the ViewerConsts cap adds "..." even if the list itself is shorter.
                if ( totalCount > ViewerConsts.EVBENORMapSavingMaxFileNotFoundErrorsCount ) {
                    AddText(b, 2, p => p.AddContent(0, "..."), Typo.caption);
                }
            };

            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Spacing", 1);
            builder.AddComponentParameter(2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Cancel is always present. With missing sources, Continue keeps the default style and is
        /// followed by the Edit group; otherwise Continue is a filled primary button. The else
        /// branch uses sequence 5, so its button never shares a sequence with the MudPaper branch.
        /// </summary>
        void RenderActions(RenderTreeBuilder builder)
        {
            AddButton(builder, 0, Cancel, localizer.Button_Cancel);

            if ( TotalErrorSTRPathsCount > 0 ) {
                AddButton(builder, 1, Submit, localizer.Button_Continue);

                RenderFragment editGroup = RenderEditGroup;

                builder.OpenComponent<MudPaper>(2);
                builder.AddComponentParameter(3, "Class", "pl-3 button-group-primary");
                builder.AddComponentParameter(4, "ChildContent", editGroup);
                builder.CloseComponent();
            } else {
                AddButton(builder, 5, Submit, localizer.Button_Continue, Color.Primary, Variant.Filled);
            }
        }

        /// <summary>
        /// Lays out a non-selectable "Edit" label and a text-variant button group in one centred
        /// row. The group inherits its colour from the button-group-primary paper around it.
        /// </summary>
        void RenderEditGroup(RenderTreeBuilder builder)
        {
            RenderFragment row = b =>
            {
                AddText(b, 0, t => t.AddContent(0, localizer.Button_Edit), Typo.button, cssClass: "user-select-none");

                RenderFragment buttons = g =>
                {
                    AddButton(g, 0, EditSTR, localizer.SourceTreeRoot);
                    AddButton(g, 1, EditBasePath, localizer.BasePath);
                };

                b.OpenComponent<MudButtonGroup>(1);
                b.AddComponentParameter(2, "Color", Color.Inherit);
                b.AddComponentParameter(3, "Variant", Variant.Text);
                b.AddComponentParameter(4, "ChildContent", buttons);
                b.CloseComponent();
            };

            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "AlignItems", AlignItems.Center);
            builder.AddComponentParameter(2, "Spacing", 2);
            builder.AddComponentParameter(3, "Row", true);
            builder.AddComponentParameter(4, "ChildContent", row);
            builder.CloseComponent();
        }

        /// <summary>
        /// Opening a region at the caller's sequence gives the fixed inner sequences 0 to 5 their
        /// own scope, so repeated calls on one builder cannot collide. Optional parameters are
        /// added only when supplied, leaving MudText's defaults in place otherwise.
        /// </summary>
        static void AddText(RenderTreeBuilder builder, int sequence, RenderFragment content,
                            Typo? typo = null, string htmlTag = null, string cssClass = null, bool inline = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);

            if ( cssClass != null ) {
                builder.AddComponentParameter(1, "Class", cssClass);
            }

            if ( typo.HasValue ) {
                builder.AddComponentParameter(2, "Typo", typo.Value);
            }

            if ( htmlTag != null ) {
                builder.AddComponentParameter(3, "HtmlTag", htmlTag);
            }

            if ( inline ) {
                builder.AddComponentParameter(4, "Inline", true);
            }

            builder.AddComponentParameter(5, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        void AddButton(RenderTreeBuilder builder, int sequence, Action onClick, string text,
                       Color? color = null, Variant? variant = null)
        {
            // Captures the caption in a fragment so the button's ChildContent renders the
            // localized text.
            RenderFragment content = b => b.AddContent(0, text);

            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            // Creating the callback with this as receiver makes Blazor re-render this component
            // after the handler runs.
            builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));

            if ( color.HasValue ) {
                builder.AddComponentParameter(2, "Color", color.Value);
            }

            if ( variant.HasValue ) {
                builder.AddComponentParameter(3, "Variant", variant.Value);
            }

            builder.AddComponentParameter(4, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Asks the viewer to highlight the source tree root setting, then cancels, so the caller
        /// receives a cancelled result rather than a continuation.
        /// </summary>
        void EditSTR()
        {
            viewerUserContainer.RequestTreeRootHighlight();

            Cancel();
        }

        /// <summary>
        /// Same pattern as EditSTR, but requests the base path highlight instead.
        /// </summary>
        void EditBasePath()
        {
            viewerUserContainer.RequestBasePathHighlight();

            Cancel();
        }

        /// <summary>
        /// Dismisses the cascaded dialog with a cancelled result; this also serves as the final
        /// step of both Edit handlers.
        /// </summary>
        void Cancel()
        {
            Dialog.Cancel();
        }

        /// <summary>
        /// Closes the dialog without cancelling, which is how the caller tells Continue apart from
        /// Cancel and Edit.
        /// </summary>
        void Submit()
        {
            Dialog.Close();
        }
    }
}
