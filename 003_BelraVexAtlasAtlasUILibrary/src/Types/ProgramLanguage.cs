using System.ComponentModel;

namespace BelraVex.Atlas.AtlasUILibrary.Types;

/// <summary>
/// Перечисление, представляющее поддерживаемые языки программирования.
/// </summary>
/// <remarks>
/// Каждый член перечисления связан с описанием в виде строки,
/// которое обычно представляет языки, используемые для подсветки синтаксиса.
/// </remarks>
public enum ProgramLanguage
{
    /// <summary>
    /// Необработанный текст без форматирования.
    /// </summary>
    [Description("plaintext")]
    PlainText = 0,

    /// <summary>
    /// Язык программирования C.
    /// </summary>
    [Description("c")]
    C = 1,

    /// <summary>
    /// Язык программирования C++.
    /// </summary>
    [Description("cpp")]
    Cpp = 2,

    /// <summary>
    /// Язык программирования C#.
    /// </summary>
    [Description("csharp")]
    CSharp = 3,

    /// <summary>
    /// Язык программирования Java.
    /// </summary>
    [Description("java")]
    Java = 4,

    /// <summary>
    /// Язык программирования Python.
    /// </summary>
    [Description("python")]
    Python = 5,

    /// <summary>
    /// Язык программирования TypeScript.
    /// </summary>
    [Description("typescript")]
    TypeScript = 6,

    /// <summary>
    /// Язык программирования JavaScript.
    /// </summary>
    [Description("javascript")]
    JavaScript = 7,

    /// <summary>
    /// Язык программирования Go.
    /// </summary>
    [Description("go")]
    Go = 8,

    /// <summary>
    /// Язык программирования Kotlin.
    /// </summary>
    [Description("kotlin")]
    Kotlin = 9,

    /// <summary>
    /// Данные, закодированные в формате JSON (JavaScript Object Notation).
    /// </summary>
    [Description("json")]
    Json = 10,

    /// <summary>
    /// Данные, закодированные в формате XML (extensible markup language).
    /// </summary>
    [Description("xml")]
    Xml = 11
}
