namespace BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

using Classes.EventArguments;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

/// <summary>
///     Класс, хранящий состояние отчета о предупреждениях
/// </summary>
public interface IReportStateContainer : IDisposable
{
    /// <summary>
    ///     Буфер данных для документации на английском (Перенос с Atlas 3.X)
    /// </summary>
    public Dictionary<string, string> DocumentationBuf { get; init; } 

    /// <summary>
    ///     Буфер данных для документации на русском (Перенос с Atlas 3.X)
    /// </summary>
    public Dictionary<string, string> DocumentationRuBuf { get; init; } 

    /// <summary>
    ///     Путь к файлу логу
    /// </summary>
    public string PVSReportFilePath { get; }

    /// <summary>
    ///     Имя файла отображения
    /// </summary>
    public string PVSReportDisplayName { get; }

    /// <summary>
    ///     Корень для лога
    /// </summary>
    public string SettingsSourceTreeRoot { get; }

    /// <summary>
    ///     Открыта ли панель с исходным кодом
    /// </summary>
    public bool MarkupPanelOpened { get; }

    /// <summary>
    ///     Открыт ли просмотр предупреждения как Readonly
    /// </summary>
    public bool ReadOnly { get; }
    
    /// <summary>
    ///     Причина блокировки просмотра предупреждения
    /// </summary>
    public Func<string> ReadOnlyReasonFunc { get; }

    /// <summary>
    /// Включено базовый путь для маппинга PVS лога
    /// </summary>
    public bool BasePathEnabled { get; }

    /// <summary>
    ///     Текущий базовый путь для маппинга PVS лога
    /// </summary>
    public string BasePath { get; }

    /// <summary>
    ///     Текущий режим работы приложения
    /// </summary>
    public AppDataMode AppDataMode { get; }
#region Grid

    /// <summary>
    ///     Текущая выбранная вкладка категория
    /// </summary>
    public GridCategoryType GridCategory { get; }

    /// <summary>
    ///     Текущий выбранный фильтр статуса
    /// </summary>
    public WarningStatusType? GridStatus { get; }

    /// <summary>
    ///     Полные пути или нет
    /// </summary>
    public bool GridShowFullPaths { get; }

    /// <summary>
    ///     Показывать колонку ID
    /// </summary>
    public bool GridShowColumnDefaultOrder { get; }

    /// <summary>
    ///     Показывать колонку проекта
    /// </summary>
    public bool GridShowColumnProject { get; }

    /// <summary>
    ///     Показывать колонку автора
    /// </summary>
    public bool GridShowColumnSCMAuthor { get; }

    /// <summary>
    ///     Показывать колонку даты
    /// </summary>
    public bool GridShowColumnSCMDate { get; }

    /// <summary>
    ///     Показывать колонку ревизии
    /// </summary>
    public bool GridShowColumnSCMRevision { get; }

    /// <summary>
    ///     Показывать колонку статуса
    /// </summary>
    public bool GridShowColumnStatus { get; }

    /// <summary>
    ///     Показывать колонку важности
    /// </summary>
    public bool GridShowColumnSeverity { get; }

    /// <summary>
    ///     Вкладки с предупреждением
    /// </summary>
    public IEnumerable<string> ReportTabs { get; }

    /// <summary>
    ///     Ширина колонок предупреждений в таблице
    /// </summary>
    public IEnumerable<double?> GridColumnsWidth { get; }

    /// <summary>
    ///     Выделенные чекбоксы TP/FP для предупреждений
    /// </summary>
    public IEnumerable<WarningSeverityType> GridSeverityTypes { get; }
#endregion


#region Действия состояния
    public void ChangeAppDataMode(AppDataMode mode);
    public void ChangePVSReportFilePath(string path, string displayName = "");
    public void ChangeSourceTreeRoot(string value, bool force = false);
    public void ChangeMarkupPanelOpened(bool value);
    public void ChangeReadOnly(bool value, Func<string> reasonFunc);
    public void ChangeBasePathEnabled(bool value);
    public void ChangeBasePath(string value);
    public void AddReportTab(string filePath);
    public void RemoveReportTab(string filePath);
    public void ClearReportTabs();
    public void AddGridSeverity(WarningSeverityType severity);
    public void RemoveGridSeverity(WarningSeverityType severity);
    public void ChangeGridStatus(WarningStatusType? status);
    public void ChangeGridCategory(GridCategoryType category);
    public void ChangeGridShowFullPaths(bool value);
    public void ChangeGridShowColumnDefaultOrder(bool value);
    public void ChangeGridShowColumnProject(bool value);
    public void ChangeGridShowColumnSCMAuthor(bool value);
    public void ChangeGridShowColumnSCMDate(bool value);
    public void ChangeGridShowColumnSCMRevision(bool value);
    public void ChangeGridShowColumnStatus(bool value);
    public void ChangeGridShowColumnSeverity(bool value);
    public void SetGridColumnWidth(IEnumerable<double?> values);
    public void ResetGridSelections(bool saving = true);
    public string GetCurrentSourceTreeRoot();

    /// <summary>
    ///     Сброс настроек из отчета
    /// </summary>
    /// <param name="forceSave"></param>
    public void ResetReportSettings(bool forceSave = true);
    public void ApplyUserSettingsTabs();
#endregion

#region Действия компонентов
    /// <summary>
    ///     Изменяет состояние компонентов круга загрузки
    /// </summary>
    /// <param name="args"></param>
    /// <returns></returns>
    public Task ChangeAppLoadingCircle(AppLoadingCircleArgs args);
    public void OpenReportView(WarningAnalyticsArgs args = null);
    public void OpenStatisticsView();
    public string GetDiagnosticHtml(DocumentationStorage documentationStorage, AppLanguageType language, string code);
    public void AppendDiagnosticHtml(string code, string content, bool isRu);
#endregion

#region События

    /// <summary>
    ///     Событие, возникающее при открытии вкладки отчета в главной странице
    /// </summary>
    public EventHandler<WarningAnalyticsArgs> ReportTabOpened { get; set; }

    /// <summary>
    ///     Событие, возникающее при открытии вкладки статистики в главной странице 
    /// </summary>
    public EventHandler StatisticsOpened { get; set; }
    
    /// <summary>
    ///     Событие, возникающее при смене корневой папки
    /// </summary>
    public EventHandler SourceTreeRootChanged { get; set; }
    
    /// <summary>
    ///     Событие, возникающее при смене базового пути
    /// </summary>
    public EventHandler BasePathChanged { get; set; }
    
    /// <summary>
    ///     Событие, возникающее при смене доступа просмотра предупреждения
    /// </summary>
    public EventHandler ReadOnlyChanged { get; set; }
    
    /// <summary>
    ///     Событие, возникающее при попытке перерисовать отчет
    /// </summary>
    public EventHandler NeedReportTabRender { get; set; }

    /// <summary>
    ///     Событие, возникающее при попытке открыть другой лог с диска
    /// </summary>
    public EventHandler OnApplyUserSettingsTabsRequested { get; set; }
    
    /// <summary>
    ///     Событие, возникающее при изменении состояния компонентов круга загрузки
    /// </summary>
    public EventHandler<AppLoadingCircleArgs> AppLoadingCircleChanged { get; set; }
#endregion

    /// <summary>
    ///     Проверить, открыт ли лог
    /// </summary>
    public bool IsPVSMapLoaded => !AppDataMode.Equals(AppDataMode.None);

    /// <summary>
    ///     Проверить, загружен ли PVS Лог
    /// </summary>
    public bool IsPVSLogLoaded => !IsPVSMapLoaded && !string.IsNullOrEmpty(PVSReportFilePath);
    
    /// <summary>
    ///     Получить отображаемое имя файла отчета
    /// </summary>
    /// <returns></returns>
    public string GetCurrentPVSReportDisplayValue()
    {
        if (string.IsNullOrEmpty(PVSReportDisplayName))
        {
            return PVSReportFilePath;
        }

        return PVSReportDisplayName;
    }

    /// <summary>
    ///     Получить базовый путь
    /// </summary>
    /// <returns></returns>
    public string GetCurrentBasePath()
    {
        if (!BasePathEnabled)
        {
            return null;
        }

        return BasePath;
    }
}
