namespace BelraVex.Atlas.AtlasUILibrary.Classes;

/// <summary>
///     Базовый класс для вкладки в редакторе
/// </summary>
public abstract class EditorTab
{
    /// <summary>
    ///     Текст на вкладке
    /// </summary>
    public string Label { get; set; }
    
    /// <summary>
    ///     Описание вкладки
    /// </summary>
    public string Description { get; set; }
    
    public EditorTab(string label, string description)
    {
        Label       = label;
        Description = description;
    }
}
