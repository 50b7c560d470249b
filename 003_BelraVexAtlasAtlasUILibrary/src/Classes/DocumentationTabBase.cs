using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

/// <summary>
///     Класс для представления вкладки с предупреждением
/// </summary>
public abstract class DocumentationTabBase : ComponentBase
{
    /// <summary>
    ///     Метод для обработки вкладки с предупреждением
    /// </summary>
    /// <param name="tab"></param>
    public abstract Task ProcessTab(DocsEditorTab tab);
    
    /// <summary>
    /// Каскадный контейнер состояния просмотра предупреждений
    /// </summary>
    [CascadingParameter] 
    public IReportStateContainer ReportStateContainer { get; set; }

    /// <summary>
    ///     Вкладка
    /// </summary>
    [Parameter]
    public DocsEditorTab Tab { get; set; }
}
