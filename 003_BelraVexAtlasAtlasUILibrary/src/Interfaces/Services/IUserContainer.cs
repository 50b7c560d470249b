namespace BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

using BelraVex.Atlas.AtlasCommonLibrary;
using System.Globalization;
using BelraVex.Atlas.AtlasCoreLibrary;

public interface IUserContainer
{
    /// <summary>
    ///     Имя пользователя, получаемое средствами Bridge
    /// </summary>
    public string UserName { get; }
    
    /// <summary>
    ///     Тема пользователя
    /// </summary>
    public AppThemeType Theme { get; }
    
    /// <summary>
    ///     Язык пользователя
    /// </summary>
    public AppLanguageType Language { get; }
    
    /// <summary>
    ///     Открыл приложение снизу под MacOS
    /// </summary>
    public bool MacOS { get; set; }

    /// <summary>
    /// Часовой пояс локального пользователя
    /// </summary>
    public TimeZoneInfo UserTimeZoneInfo { get; }
    
    /// <summary>
    ///     Событие, возникающее при изменении имени пользователя
    /// </summary>
    public EventHandler UserNameChanged { get; set; }
    
    public EventHandler LanguageChanged { get; set; }

    /// <summary>
    ///     Сменить имя пользователя
    /// </summary>
    public void ChangeUserName(string value);
    
    /// <summary>
    ///     Сменить темы
    /// </summary>
    /// <param name="theme"></param>
    public void ChangeTheme(AppThemeType theme);
    
    /// <summary>
    ///     Сменить язык
    /// </summary>
    /// <param name="language"></param>
    public void ChangeLanguage(AppLanguageType language);

    /// <summary>
    ///     Установить локальное время для пользователя
    /// </summary>
    /// <param name="timeZoneInfo"></param>
    public void SetTimeZoneInfo(TimeZoneInfo timeZoneInfo);

    /// <summary>
    ///     Получить культуру для пользователя
    /// </summary>
    /// <returns></returns>
    public CultureInfo CultureInfo => Language.Equals(AppLanguageType.Ru) ? AtlasConsts.ruCulture : AtlasConsts.enCulture;

    /// <summary>
    ///     Получить дату для пользователя из UTC
    /// </summary>
    /// <param name="dateTime"></param>
    /// <param name="hideTimeZone"></param>
    /// <returns></returns>
    public DateTime GetUserDate(DateTime dateTime, bool hideTimeZone = false)
    {
        var date = dateTime.Kind.Equals(DateTimeKind.Local) ? TimeZoneInfo.ConvertTime(dateTime, UserTimeZoneInfo) : TimeZoneInfo.ConvertTime(dateTime, TimeZoneInfo.Utc, UserTimeZoneInfo);

        if (hideTimeZone)
        {
            return DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
        }

        return date;
    }
}
