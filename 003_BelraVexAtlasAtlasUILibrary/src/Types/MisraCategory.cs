using System.ComponentModel;

namespace BelraVex.Atlas.AtlasUILibrary.Types;

/// <summary>
/// Значения возможных категорий рекомендаций стандарта Misra.
/// </summary>
public enum MisraCategory
{
    /// <summary>
    /// Рекомендации стандарта Misra отсутствуют.
    /// </summary>
    [Description("")]
    None = 0,

    /// <summary>
    /// Необязательные рекомендации.
    /// </summary>
    [Description("Disapplied")]
    Disapplied = 1,

    /// <summary>
    /// Рекомендательные правила.
    /// </summary>
    [Description("Advisory")]
    Advisory = 2,

    /// <summary>
    /// Обязательные правила.
    /// </summary>
    [Description("Required")]
    Required = 3,

    /// <summary>
    /// Безусловно обязательные правила.
    /// </summary>
    [Description("Mandatory")]
    Mandatory = 4
}
