namespace BelraVex.Atlas.AtlasUILibrary.Classes;

using System;
using System.Threading;

/// <summary>
///     Класс для хранения параметров кастомного круга загрузки
/// </summary>
public class LoadingCircleParameters
{
    /// <summary>
    ///     Отображаемый текст в круге загрузки
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    ///     Отображаемый текст на кнопке в случае отмены
    /// </summary>
    public string CancelButton { get; set; }

    /// <summary>
    ///     Отображаемый текст на кнопке в случае отмены
    /// </summary>
    public string CancelText { get; set; }

    /// <summary>
    ///     Заблокирована ли кнопка отмены
    /// </summary>
    public bool CancelButtonDisabled { get; private set; }
    
    /// <summary>
    ///     Токен отмены
    /// </summary>
    public CancellationTokenSource TokenSource { get; set; }

    /// <summary>
    ///     Событие, возникающее при смене отображаемого текста 
    /// </summary>
    public EventHandler OnTextChanged { get; set; }
    
    /// <summary>
    ///     Событие, возникающее при блокировке/разблокировке кнопки отмены
    /// </summary>
    public EventHandler OnCancelButtonDisabled { get; set; }

    /// <summary>
    ///     Поменять текст в круге
    /// </summary>
    /// <param name="text"></param>
    public void ChangeText(string text)
    {
        if (Text == text)
        {
            return;
        }
        
        Text = text;
        OnTextChanged?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    ///     Заблокировать кнопку отмены
    /// </summary>
    public void DisableCancelButton()
    {
        CancelButtonDisabled = true;
        OnCancelButtonDisabled?.Invoke(this, EventArgs.Empty);
    }
    
    /// <summary>
    ///     Разблокировать кнопку отмены
    /// </summary>
    public void EnableCancelButton()
    {
        CancelButtonDisabled = false; 
        OnCancelButtonDisabled?.Invoke(this, EventArgs.Empty);
    }
}
