namespace BelraVex.Atlas.AtlasUILibrary.Interfaces;

using Newtonsoft.Json;

/// <summary>
/// Интерфейс для хранения настроек пользователя
/// </summary>
public interface IUserSettings
{
    /// <summary>
    /// Статический метод для создания настроек
    /// </summary>
    /// <returns></returns>
    static abstract IUserSettings Create();

    /// <summary>
    /// Сбросить выбранные записи в таблице
    /// </summary>
    void ResetGridSelections();

    /// <summary>
    /// Сериализовать в строковое представление
    /// </summary>
    /// <returns></returns>
    string Serialize() => JsonConvert.SerializeObject(this);
}
