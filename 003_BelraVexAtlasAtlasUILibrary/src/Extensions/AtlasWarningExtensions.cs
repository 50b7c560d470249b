/*
 * Turns warnings and their recorded actions into UI strings. GetSASTValueByFilterCategory maps a
 * grid category to an analyzer type through UIConsts, then joins that analyzer's values from the
 * warning. ToString and GetIcon both switch on the runtime type of a WarningAction, producing
 * localized text or inline SVG markup, and return an empty string for any other action type.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Extensions;

using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;

/// <summary>
///     Класс методы расширения для <see cref="AtlasWarning"/>
/// </summary>
public static class AtlasWarningExtensions
{
    /// <summary>
    ///     Получить данные статического анализа по типу фильтра в таблице
    /// </summary>
    /// <param name="warning"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetSASTValueByFilterCategory(this AtlasWarning warning, GridCategoryType type) =>
        UIConsts.AnalyzerTypeByFilterCategories.TryGetValue(
                                                            type,
                                                            out WarningAnalyzerType categoryType
                                                         ) &&
        warning.SASTValues.TryGetValue(categoryType, out List<string> value)
            ? string.Join(", ", value)
            : string.Empty;

    /// <summary>
    ///     Получить обработанную запись действия
    /// </summary>
    /// <param name="action"></param>
    /// <param name="localizer"></param>
    /// <returns></returns>
    public static string ToString(this WarningAction action, AtlasLocalizationProvider localizer)
    {
        // Pattern matching tests the concrete action type. A null action matches no type pattern
        // and ends in the default branch.
        switch (action)
        {
            case WarningSeverityAction warningSeverityAction:

                // The format string comes from the localizer and takes two arguments: the
                // localized name of the severity field and the localized new severity value.
                return string.Format(
                    localizer.WarningSeverity_ChangedTo,
                    localizer.WarningSeverity,
                    localizer.GetLocalizedWarningSeverityType(warningSeverityAction.Severity)
                );

            case WarningStatusAction warningStatusAction:

                // Same shape as the severity case, using the status field name and the new status
                // value.
                return string.Format(
                    localizer.WarningStatus_ChangedTo,
                    localizer.WarningStatus,
                    localizer.GetLocalizedWarningStatusType(warningStatusAction.Status)
                );

            case WarningCommentAction warningCommentAction:

                // Comment text is returned as stored, without localization or formatting.
                return warningCommentAction.Comment;

            default:

                return string.Empty;
        }
    }

    /// <summary>
    /// Returns SVG child elements (groups and shapes with no outer svg tag) picked by action type;
    /// comment actions and any others get an empty string.
    /// </summary>
    public static string GetIcon(this WarningAction action)
    {
        switch (action)
        {
            case WarningSeverityAction:
            {
                return
                    @"<g><rect fill=""none"" height=""24"" width=""24""/></g><g><g><g><path d=""M15.73,3H8.27L3,8.27v7.46L8.27,21h7.46L21,15.73V8.27L15.73,3z M19,14.9L14.9,19H9.1L5,14.9V9.1L9.1,5h5.8L19,9.1V14.9z""/><rect height=""6"" width=""2"" x=""11"" y=""7""/><rect height=""2"" width=""2"" x=""11"" y=""15""/></g></g></g>";
            }

            case WarningStatusAction:
            {
                return
                    @"<g><rect fill=""none"" height=""24"" width=""24"" x=""0""/></g><g><g><g><path d=""M21,10.12h-6.78l2.74-2.82c-2.73-2.7-7.15-2.8-9.88-0.1c-2.73,2.71-2.73,7.08,0,9.79s7.15,2.71,9.88,0 C18.32,15.65,19,14.08,19,12.1h2c0,1.98-0.88,4.55-2.64,6.29c-3.51,3.48-9.21,3.48-12.72,0c-3.5-3.47-3.53-9.11-0.02-12.58 s9.14-3.47,12.65,0L21,3V10.12z M12.5,8v4.25l3.5,2.08l-0.72,1.21L11,13V8H12.5z""/></g></g></g>";
            }

            default:
            {
                return string.Empty;
            }
        }
    }
}
