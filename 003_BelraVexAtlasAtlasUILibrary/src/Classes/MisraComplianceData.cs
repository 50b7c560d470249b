namespace BelraVex.Atlas.AtlasUILibrary.Classes;

using Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Types;

/// <summary>
///     Данные для поля совместимости MISRA
/// </summary>
public class MisraComplianceData
{
    /// <summary>
    /// Категория правила
    /// </summary>
    public MisraCategory DefaultCategory { get;  }

    /// <summary>
    /// Правило
    /// </summary>
    public string Guideline { get; set; } = string.Empty;

    /// <summary>
    /// Перекатегоризация правила
    /// </summary>
    public MisraCategory Recategorization { get; set; }

    /// <summary>
    /// Совместимость кода с правилом
    /// </summary>
    public MisraCompliance Compliance { get; set; }

    /// <summary>
    /// Количество используемых правил
    /// </summary>
    public int ViolationsCount { get; set; }

    /// <summary>
    /// Количество измененных правил
    /// </summary>
    public int DeviationsCount { get; set; }

    public MisraComplianceData(MisraCategory category, MisraCompliance compliance = MisraCompliance.Compliant)
    {
        DefaultCategory = category;
        Compliance =  compliance;
    }
}
