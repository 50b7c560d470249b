namespace BelraVex.Atlas.AtlasUILibrary.Classes;

using System.IO;

/// <summary>
///     Класс вкладки для ошибки открытия кода в микросервисе Source
/// </summary>
public class CodeNotFoundEditorTab : EditorTab
{

    /// <summary>
    ///     Метаданные файла
    /// </summary>
    public string MetaData { get; set; }
    public CodeNotFoundEditorTab(string filePath, string metaData, int? defaultOrder) : base(GetLabel(filePath, defaultOrder), filePath)
    {
        MetaData     = metaData;
        DefaultOrder = defaultOrder;
    }

    private static string GetLabel(string filePath, int? defaultOrder)
    {
        if (defaultOrder.HasValue)
        {
            return $"{Path.GetFileName(filePath)} [ID:{defaultOrder.Value}]";
        }

        return Path.GetFileName(filePath);
    }

    /// <summary>
    ///     ID предупреждения из лога
    /// </summary>
    public int? DefaultOrder { get; set; }
}
