/*
 * Renders a modal dialog with a message naming the current report's type. The dialog offers a
 * choice between two save options and three buttons, each of which closes it with a tuple (bool?
 * Save, GridSaveOption SaveOption). Back returns (null, JustSave), No returns (false, JustSave),
 * and Yes returns (true, the selected option). The caller can therefore tell a cancel (null) from
 * a refusal (false). OnParametersSet derives the report type name from the container's report file
 * path before rendering, so ReportStateContainer must be supplied.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using BelraVex.Atlas.AtlasUILibrary.Types;
using System;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;

namespace BelraVex.Atlas.BlazorViewer.Shared
{
    public class EVBENORLogSaveAsDialog : ComponentBase
    {
        [Inject]
        private AtlasLocalizationProvider localizer { get; set; }

        /// <summary>
        /// This starts as JustWarnings and changes only through the select's ValueChanged callback.
        /// Only Submit reads it.
        /// </summary>
        private GridSaveOption saveOption = GridSaveOption.JustWarnings;

        /// <summary>
        /// Filled in OnParametersSet from ReportStateContainer.PVSReportFilePath and shown in bold
        /// inside the message.
        /// </summary>
        private string reportType;

        /// <summary>
        /// Supplied as a cascading value by the dialog host. Each of the three close methods
        /// depends on it.
        /// </summary>
        [CascadingParameter] public IMudDialogInstance Dialog { get; set; }

        [Parameter]
        [EditorRequired]
        public IReportStateContainer ReportStateContainer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            // Backdrop clicks are routed to an empty handler, so this component takes no action on
            // them.
            builder.AddComponentParameter(1, "OnBackdropClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { }));
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.OpenComponent<MudStack>(3);
                dialogContent.AddComponentParameter(4, "Class", "mt-5");
                dialogContent.AddComponentParameter(5, "AlignItems", AlignItems.Center);
                dialogContent.AddAttribute(6, "ChildContent", (RenderFragment)(stackContent =>
                {
                    stackContent.OpenComponent<MudText>(7);
                    stackContent.AddAttribute(8, "ChildContent", (RenderFragment)(textContent =>
                    {
                        textContent.AddContent(9, localizer.Dialog_CloseConfirm_SaveAs_Message_p1);
                        textContent.AddContent(10, " ");
                        textContent.OpenElement(11, "b");
                        // A null reportType renders an empty bold element without failing.
                        textContent.AddContent(12, reportType);
                        textContent.CloseElement();
                        textContent.AddContent(13, " ");
                        textContent.AddContent(14, localizer.Dialog_CloseConfirm_SaveAs_Message_p2);
                        textContent.AddContent(15, " ");
                        textContent.OpenElement(16, "b");
                        textContent.AddAttribute(17, "class", "highlighted-text-primary");
                        textContent.AddContent(18, localizer.EVBENOR_Studio_Map);
                        textContent.CloseElement();
                        textContent.AddContent(19, localizer.Dialog_CloseConfirm_SaveAs_Message_p3);
                    }));
                    stackContent.CloseComponent();

                    stackContent.OpenComponent<MudSelect<GridSaveOption>>(21);
                    // The selected value is displayed through the enum's GetDescription extension,
                    // while the items use localized labels.
                    stackContent.AddComponentParameter(22, "ToStringFunc", new Func<GridSaveOption, string>(option => option.GetDescription()));
                    stackContent.AddComponentParameter(23, "Dense", true);
                    // Value and ValueChanged form the binding by hand. Without the callback
                    // writing saveOption, re-rendering would push the old value back into the
                    // select.
                    stackContent.AddComponentParameter(24, "Value", saveOption);
                    // Setting the field from this callback is enough, because a component event
                    // callback triggers a re-render.
                    stackContent.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<GridSaveOption>(this, value => saveOption = value));
                    stackContent.AddAttribute(26, "ChildContent", (RenderFragment)(selectContent =>
                    {
                        selectContent.OpenComponent<MudSelectItem<GridSaveOption>>(27);
                        selectContent.AddComponentParameter(28, "Value", GridSaveOption.WithSourceFiles);
                        selectContent.AddAttribute(29, "ChildContent", (RenderFragment)(itemContent =>
                        {
                            // Only the WithSourceFiles item has a tooltip, which shows the current
                            // source tree root.
                            itemContent.OpenComponent<MudTooltip>(30);
                            // The tooltip opens on hover after a 500 millisecond delay and not on
                            // keyboard focus, so moving through the items with the keyboard does
                            // not pop it up.
                            itemContent.AddComponentParameter(31, "ShowOnFocus", false);
                            // This is read on every render, so the tooltip follows changes to the
                            // source tree root.
                            itemContent.AddComponentParameter(32, "Text", ReportStateContainer.GetCurrentSourceTreeRoot());
                            itemContent.AddComponentParameter(33, "Delay", 500d);
                            itemContent.AddAttribute(34, "ChildContent", (RenderFragment)(tooltipContent =>
                            {
                                tooltipContent.AddContent(35, localizer.GetLocalizedGridSaveOption(GridSaveOption.WithSourceFiles));
                            }));
                            itemContent.CloseComponent();
                        }));
                        selectContent.CloseComponent();

                        // JustWarnings is listed as the second item and matches the field's
                        // default, so the select starts on it.
                        selectContent.OpenComponent<MudSelectItem<GridSaveOption>>(37);
                        selectContent.AddComponentParameter(38, "Value", GridSaveOption.JustWarnings);
                        selectContent.AddAttribute(39, "ChildContent", (RenderFragment)(itemContent =>
                        {
                            itemContent.AddContent(40, localizer.GetLocalizedGridSaveOption(GridSaveOption.JustWarnings));
                        }));
                        selectContent.CloseComponent();
                    }));
                    stackContent.CloseComponent();
                }));
                dialogContent.CloseComponent();
            }));
            builder.AddAttribute(41, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(42);
                // Back maps to Cancel, whose null Save value tells the caller that neither saving
                // nor declining was chosen.
                actions.AddComponentParameter(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(44, "ChildContent", (RenderFragment)(buttonContent =>
                {
                    buttonContent.AddContent(45, localizer.Button_Back);
                }));
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(47);
                actions.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Decline));
                actions.AddAttribute(49, "ChildContent", (RenderFragment)(buttonContent =>
                {
                    buttonContent.AddContent(50, localizer.Button_No);
                }));
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(52);
                // Only this primary filled button returns the user's selected option.
                actions.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
                actions.AddComponentParameter(54, "Color", Color.Primary);
                actions.AddComponentParameter(55, "Variant", Variant.Filled);
                actions.AddAttribute(56, "ChildContent", (RenderFragment)(buttonContent =>
                {
                    buttonContent.AddContent(57, localizer.Button_Yes);
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void Cancel()
        {
            // JustSave is returned regardless of the selection. It is not one of the select's
            // items, so it cannot be confused with a chosen option.
            Dialog.Close<(bool? Save, GridSaveOption SaveOption)>((null, GridSaveOption.JustSave));
        }

        private void Decline()
        {
            // False tells the caller the user declined to save. As with Cancel, the selection is
            // ignored.
            Dialog.Close<(bool? Save, GridSaveOption SaveOption)>((false, GridSaveOption.JustSave));
        }

        private void Submit()
        {
            // The tuple carries whichever option the select last reported. If the user never
            // changed it, that is JustWarnings.
            Dialog.Close<(bool? Save, GridSaveOption SaveOption)>((true, saveOption));
        }

        protected override void OnParametersSet()
        {
            // This runs on every parameter update before rendering, so the name always matches the
            // container's current report path.
            reportType = localizer.GetReportTypeName(ReportStateContainer.PVSReportFilePath);
        }
    }
}
