namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public class DocsEditorTab : EditorTab
{
    public DocsEditorTab(string code, bool isRu, string metaData) : base(code, code)
    {
        Code = code;
        IsRu = isRu;
        MetaData = metaData;
    }

    /// <summary>
    ///     Код диагностики в формате Ruleset: N00X00 - N99X99
    /// </summary>
    public string Code { get; set; }
    
    /// <summary>
    ///     Вкладка с исключением
    /// </summary>
    public bool Internal { get; set; }
    
    /// <summary>
    ///     Флаг, может ли вкладка содержать русскую документацию или только английскую
    /// </summary>
    public bool IsRu { get; set; }
    
    /// <summary>
    ///     Флаг, обработана ли документация
    /// </summary>
    public bool Processed { get; set; }

    /// <summary>
    ///     Метаданные документации при клике из нескольких путей
    /// </summary>
    public string MetaData { get; set; }

    /// <summary>
    ///     Данные вкладки с URL и обработанным предупреждением
    /// </summary>
    public DocTabInfo TabInfo { get; set; }
}
