using System.ComponentModel;

using BelraVex.Atlas.AtlasCoreLibrary.Attributes;

namespace BelraVex.Atlas.AtlasCoreLibrary.Extensions;

/// <summary>
/// Reads DescriptionAttribute or SASTAttribute from the declared enum member that matches a value.
/// </summary>
public static class EnumAttributeExtensions
{
    public static string GetDescription<T>(this T enumeration)
        where T : Enum
    {
        var enumType = enumeration.GetType();
        var enumMember = enumType.GetMember(enumeration.ToString());
        // A value that names no single member, such as combined flags or an undefined number,
        // gives an empty array here, so the indexing throws.
        var attributes = enumMember[0]
            .GetCustomAttributes(typeof(DescriptionAttribute), false);

        // Falls back to the member name when no description is declared.
        return
            attributes.Length > 0 ?
            ((DescriptionAttribute)attributes[0]).Description
            : enumeration.ToString();
    }

    public static SASTAttribute? GetSASTAttribute<T>(this T enumeration)
        where T : Enum
    {
        var enumType = enumeration.GetType();
        var enumMember = enumType.GetMember(enumeration.ToString());
        var attributes = enumMember[0]
            .GetCustomAttributes(typeof(SASTAttribute), false);

        // Null when the member carries no SASTAttribute.
        return attributes.Length > 0
            ? (SASTAttribute)attributes[0]
            : null;
    }
}
