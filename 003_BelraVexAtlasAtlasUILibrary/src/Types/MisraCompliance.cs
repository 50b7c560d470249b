namespace BelraVex.Atlas.AtlasUILibrary.Types;

/// <summary>
/// Значение результата проверки на соответствие требованиям MISRA.
/// </summary>
public enum MisraCompliance
{
    /// <summary>
    /// Код соответствует требованиям MISRA.
    /// </summary>
    Compliant = 0,

    /// <summary>
    /// Имеются отклонения.
    /// </summary>
    Deviations = 1,

    /// <summary>
    /// Имеются нарушения.
    /// </summary>
    Violations = 2,

    /// <summary>
    /// Имеются нарушения и отклонения.
    /// </summary>
    ViolationsDeviations = 3,

    /// <summary>
    /// Правило снято (класс "Disapplied").
    /// </summary>
    Disapplied = 4,

    /// <summary>
    /// Правило не поддерживается.
    /// </summary>
    NotSupported = 5
}
