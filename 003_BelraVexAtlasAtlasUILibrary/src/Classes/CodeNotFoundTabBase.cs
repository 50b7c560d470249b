namespace BelraVex.Atlas.AtlasUILibrary.Classes;

using Microsoft.AspNetCore.Components;

/// <summary>
///     Класс для представления вкладки с ошибкой открытия кода 
/// </summary>
public abstract class CodeNotFoundTabBase : ComponentBase
{
    /// <summary>
    ///     Вкладка
    /// </summary>
    [Parameter]
    public CodeNotFoundEditorTab Tab { get; set; }
}
