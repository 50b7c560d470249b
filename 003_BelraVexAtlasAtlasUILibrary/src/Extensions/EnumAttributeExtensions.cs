/*
 * Reflection helpers that read attributes off enum members, plus a check of the application mode.
 * The attribute lookups find the field whose name is the enum value's ToString and read a custom
 * attribute from it.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Extensions;

using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Attributes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

/// <summary>
///     Класс методов расширения конечных перечислений
/// </summary>
public static class EnumAttributeExtensions
{
    /// <summary>
    /// Scans every value of T and returns the first whose DescriptionAttribute text equals
    /// description exactly. Values without the attribute never match, and if nothing matches the
    /// result is default(T), the zero value.
    /// </summary>
    public static T GetEnumValueFromDescription<T>(string description) where T : struct, Enum =>
        Enum.GetValues<T>().FirstOrDefault(v => (typeof(T).GetField(v.ToString()).GetCustomAttribute<DescriptionAttribute>())?.Description == description);

    /// <summary>
    ///     Получить WarningAnalyzerType для атрибута <see cref="WarningAnalyzerAttribute" />
    /// </summary>
    /// <param name="enumeration"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static WarningAnalyzerType? GetWarningAnalyzerType<T>(this T enumeration)
        where T : Enum
    {
        object[] attributes = enumeration.GetType()
                                         .GetMember(enumeration.ToString())[0]
                                         .GetCustomAttributes(
                                                              typeof(WarningAnalyzerAttribute),
                                                              false
                                                             );

        // Returns null when the member has no WarningAnalyzerAttribute; otherwise returns the
        // first such attribute's Value.
        return attributes.Length <= 0 ? null : ((WarningAnalyzerAttribute)attributes[0]).Value;
    }

    /// <summary>
    ///     Проверяет, открыт ли workspace режим
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns>
    public static bool HasWorkspace(this AppDataMode mode) => mode.Equals(AppDataMode.WarningsWorkspace);
}
