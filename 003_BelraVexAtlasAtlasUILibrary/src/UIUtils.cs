using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.JSInterop;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Services;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary;

public static partial class UIUtils
{
    [GeneratedRegex(@"^V\d{3,4}$", RegexOptions.IgnoreCase)]
    private static partial Regex DiagnosticCodeRegex();

    [GeneratedRegex(@"<(h1|h2|h3|h4|title)[^>]*>(?<title>.*?)</\1>", RegexOptions.IgnoreCase | RegexOptions.Singleline)]
    private static partial Regex HtmlTitleRegex();

    [GeneratedRegex("<[^>]+>")]
    private static partial Regex HtmlTagRegex();

    /// <summary>
    /// Deletes the file if it is there; false when it could not be deleted.
    /// </summary>
    public static bool DeleteFileIfExists(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Exceptions of JS interop that come with a closed page or a cancelled call and are not worth logging.
    /// </summary>
    public static bool ExpectedJsExceptionType(Exception ex) =>
        ex is JSDisconnectedException or OperationCanceledException or ObjectDisposedException;

    /// <summary>
    /// Removes the leading white space that all non-blank lines share; the number of lines stays.
    /// </summary>
    public static void RemoveLeadingSpaces(List<string> lines)
    {
        var indents = lines.Where(l => !string.IsNullOrWhiteSpace(l)).Select(l => l.Length - l.TrimStart().Length).ToList();
        if (indents.Count == 0)
            return;

        var indent = indents.Min();
        for (var i = 0; i < lines.Count; i++)
            lines[i] = lines[i].Length > indent ? lines[i][indent..] : lines[i].TrimStart();
    }

    /// <summary>
    /// A diagnostic code of the analyzer: V and three or four digits.
    /// </summary>
    public static bool TryParseDiagnosticCode(string code, out string parsed)
    {
        parsed = code?.Trim().ToUpperInvariant() ?? string.Empty;
        return DiagnosticCodeRegex().IsMatch(parsed);
    }

    public static bool IsPVSDiagnosticCode(string code) => TryParseDiagnosticCode(code, out _);

    public static string GetEVBENORSiteUrl(AppLanguageType language) =>
        language == AppLanguageType.Ru ? "https://codecheck-vendor-ru.example/" : "https://codecheck-vendor.example/";

    public static string GetEVBENORSiteDiagnosticDocsUrl(string code, AppLanguageType language) =>
        $"https://docs.example/{(language == AppLanguageType.Ru ? "ru" : "en")}/docs/warnings/{code.ToLower()}/";

    /// <summary>
    /// The text of the first heading (or title) of the html, without tags.
    /// </summary>
    public static string ParseTitleFromHtml(string html)
    {
        var match = HtmlTitleRegex().Match(html ?? string.Empty);
        return match.Success ? WebUtility.HtmlDecode(HtmlTagRegex().Replace(match.Groups["title"].Value, string.Empty)).Trim() : string.Empty;
    }

    /// <summary>
    /// The trimmed name, or the default user name when it is empty.
    /// </summary>
    public static string ValidateUserName(string? value) =>
        string.IsNullOrWhiteSpace(value) ? UIConsts.DefaultUserName : value.Trim();

    public static string GetLogoContainerClass(ThemeProvider themeProvider, bool mini) =>
        "logo-container" + (mini ? " logo-container-mini" : string.Empty) + (themeProvider.IsDarkMode ? " logo-container-dark" : string.Empty);

    public static string GetCommentEditedString(WarningCommentAction action, IUserContainer userContainer) =>
        action.EditedAt is null
            ? action.EditedBy
            : $"{action.EditedBy}, {AtlasUtils.DateToDayMonthYearHourMinute(userContainer.GetUserDate(action.EditedAt.Value), userContainer.CultureInfo)}";

    public static string GetCtrlKeyName(bool macOS) => macOS ? "Cmd" : "Ctrl";

    private static string GetFileNameDate(DateTime date) => date.ToString("yyyy-MM-dd_HH-mm", CultureInfo.InvariantCulture);

    public static string GetDefaultHtmlReportName(CultureInfo cultureInfo, DateTime date) =>
        $"{(AtlasUtils.IsRuCulture(cultureInfo) ? "Отчет" : "Report")}_{GetFileNameDate(date)}";

    public static string GetDefaultCSVReportName(CultureInfo cultureInfo, DateTime date) =>
        $"{(AtlasUtils.IsRuCulture(cultureInfo) ? "Предупреждения" : "Warnings")}_{GetFileNameDate(date)}";

    public static string GetDefaultSarifReportName(CultureInfo cultureInfo, DateTime date) =>
        $"{(AtlasUtils.IsRuCulture(cultureInfo) ? "Предупреждения" : "Warnings")}_{GetFileNameDate(date)}";

    public static string GetDefaultMisraReportName(CultureInfo cultureInfo, GridCategoryType category, DateTime date) =>
        $"{(AtlasUtils.IsRuCulture(cultureInfo) ? "Соответствие" : "Compliance")}_{category}_{GetFileNameDate(date)}";

    public static bool GridCategoryHasSAST(GridCategoryType category) =>
        UIConsts.AnalyzerTypeByFilterCategories.TryGetValue(category, out var analyzerType) &&
        AtlasConsts.SASTValueByAnalyzerTypes.ContainsKey(analyzerType);

    public static string GetSeverityColor(WarningSeverityType severity) => severity switch
    {
        WarningSeverityType.Blocker => AtlasConsts.SeverityHexBlocker,
        WarningSeverityType.Critical => AtlasConsts.SeverityHexCritical,
        WarningSeverityType.Major => AtlasConsts.SeverityHexMajor,
        WarningSeverityType.Minor => AtlasConsts.SeverityHexMinor,
        _ => AtlasConsts.SeverityHexInfo
    };

    public static string GetSeverityBorderStyle(WarningSeverityType severity) =>
        $"border-left: 4px solid {GetSeverityColor(severity)};";

    /// <summary>
    /// A static web asset as a data url, so that a saved html page holds its images; empty when it is not found.
    /// </summary>
    public static string WWWRootImageToBase64(IWebHostEnvironment webHost, string relativePath)
    {
        var file = webHost.WebRootFileProvider.GetFileInfo(relativePath);
        if (!file.Exists)
            return string.Empty;

        using var stream = file.CreateReadStream();
        using var memory = new MemoryStream();
        stream.CopyTo(memory);
        return $"data:image/{Path.GetExtension(relativePath).TrimStart('.')};base64,{Convert.ToBase64String(memory.ToArray())}";
    }
}
