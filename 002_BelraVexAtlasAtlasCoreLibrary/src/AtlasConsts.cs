using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BelraVex.Atlas.AtlasCoreLibrary.Attributes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary
{
    /// <summary>
    /// Атлас. Константы
    /// </summary>
    public static class AtlasConsts
    {
        /// <summary>
        /// Внутренний номер версии приложения (для миграции)
        /// </summary>
        public const int AppInternalVersion = 6;

        /// <summary>
        /// Пользователь по умолчанию, создавший несоответствие с помощью анализатора PVS-Studio
        /// </summary>
        public const string PVSStudioUserName = "PVS-Studio";

        /// <summary>
        /// Обозначение корневого узла в виде дерева в коде предупреждения
        /// </summary>
        public const string SourceTreeRootMarker = "|?|";

        /// <summary>
        /// Проект по умолчанию
        /// </summary>
        public const string DefaultProjectName = "Unknown";

        /// <summary>
        /// Количество строк, читаемых из начала файла лога PlogJson
        /// </summary>
        public const int PVSLogJsonReadLinesCount = 10;

        /// <summary>
        /// Максимальный размер `Sources Batch` при сохранении исходного кода несоответствий в Базу Данных
        /// 52428800 == 50 MB
        /// </summary>
        public const int PVSMapSourceCodeSavingMaxBatchSizeBytes = 52428800;

        /// <summary>
        /// Максимальное количество несоответствий в `Warnings Batch` при сохранении в Базу Данных
        /// </summary>
        public const int PVSMapWarningSavingMaxBatchSizeCount = 50000;

        /// <summary>
        /// PlogJson. Номер версии лога.
        /// </summary>
        public const string PVSLogJsonVersionKey = "\"version\"";

        /// <summary>
        /// PlogJson. Элемент лога, содержащий массив с информацией о ошибках. (раздел Warnings).
        /// </summary>
        public const string PVSLogJsonWarningsKey = "\"warnings\"";

        /// <summary>
        /// Цвет для рейтинга Blocker
        /// </summary>
        public const string SeverityHexBlocker = "#ff0066";

        /// <summary>
        /// Цвет для рейтинга Critical
        /// </summary>
        public const string SeverityHexCritical = "#ff0000";

        /// <summary>
        /// Цвет для рейтинга Major
        /// </summary>
        public const string SeverityHexMajor = "#ffa600";

        /// <summary>
        /// Цвет для рейтинга Minor
        /// </summary>
        public const string SeverityHexMinor = "#c6bc27";

        /// <summary>
        /// Цвет для рейтинга Info
        /// </summary>
        public const string SeverityHexInfo = "#9c9997";

        /// <summary>
        /// Regex
        /// Префикс SAST Id для MISRA правил
        /// </summary>
        public const string SASTIdPrefixMISRA_Regex = @"MISRA\W(?<lang>C|CPP|C\+\+)(?:\W(?<year>\d{4}))?(?:\W(?<type>Dir|Rule))?\W(?<first>\d+)\W(?<second>\d+)(\W(?<third>\d+))?";

        /// <summary>
        /// Regex Parsing
        /// Префикс SAST Id для MISRA правил
        /// </summary>
        public const string SASTIdPrefixMISRA_RegexParsing = @"MISRA\W(C|CPP|C\+\+)(?:\W(\d{4}))?(?:\W[a-zA-Z]+)?\W\d+";

        /// <summary>
        /// Префикс SAST Id для CWE правил
        /// </summary>
        public const string SASTIdPrefixCWE = "CWE-";

        /// <summary>
        /// Префикс SAST Id для ГОСТ правил
        /// </summary>
        public const string SASTIdPrefixGOST = "SEC-";

        /// <summary>
        /// Префикс SAST Id для CERT правил
        /// </summary>
        public const string SASTIdPrefixCERT = "CERT-";

        /// <summary>
        /// Префикс SAST Id для OWASP правил
        /// </summary>
        public const string SASTIdPrefixOWASP = "OWASP-";

        /// <summary>
        /// Расширение pvsmap-файла
        /// </summary>
        public const string PVSMapExtension = ".pvsmap";

        /// <summary>
        /// Расширение PVS-Studio файла
        /// </summary>
        public const string PVSLogExtension = ".plog";

        /// <summary>
        /// Расширение PVS-Studio Json файла
        /// </summary>
        public const string PVSLogJsonExtension = ".json";

        /// <summary>
        /// Расширение Sarif файла
        /// </summary>
        public const string SarifExtension = ".sarif";

        /// <summary>
        /// Расширение binlog файла
        /// </summary>
        public const string BinlogExtension = ".binlog";

        /// <summary>
        /// Cистемное наименование "Важности" действия(Rating)
        /// </summary>
        public const int WarningSeverityActionDiscriminatorId = 1;

        /// <summary>
        /// Cистемное наименование "Статус" действия (Marking)
        /// </summary>
        public const int WarningStatusActionDiscriminatorId = 2;

        /// <summary>
        /// Cистемное наименование "Комментарий" действия (Commenting)
        /// </summary>
        public const int WarningCommentActionDiscriminatorId = 3;

        /// <summary>
        /// Англоязычная культура (США)
        /// </summary>
        public static readonly CultureInfo enCulture = CultureInfo.CreateSpecificCulture("en-US");

        /// <summary>
        /// Русская культура
        /// </summary>
        public static readonly CultureInfo ruCulture = CultureInfo.CreateSpecificCulture("ru-RU");

        /// <summary>
        /// Словарь сопоставления значений анализаторов из enum WarningAnalyzerType с классом SASTAttribute
        /// </summary>
        public static readonly Dictionary<WarningAnalyzerType, SASTAttribute> SASTValueByAnalyzerTypes = Enum.GetValues<WarningAnalyzerType>()
            .ToDictionary(x => x, x => x.GetSASTAttribute())
            .Where(x => x.Value is not null && (x.Value.Prefix?.Length > 0 || x.Value.Misra)) //т.е. где задан непустой префикс, либо атрибут относится к MISRA
            .ToDictionary(x => x.Key, x => x.Value);

        /// <summary>
        /// Ключи словаря сопоставления значений анализаторов из enum WarningAnalyzerType с классом SASTAttribute
        /// </summary>
        public static readonly List<WarningAnalyzerType> SASTValueByAnalyzerTypesKeys = SASTValueByAnalyzerTypes.Keys.ToList();

        /// <summary>
        /// Расширения поддерживаемые окном открытия результатов
        /// </summary>
        public static readonly IEnumerable<string> PVSGridSupportedExtensions = [PVSMapExtension, PVSLogExtension, PVSLogJsonExtension, SarifExtension, BinlogExtension];

        /// <summary>
        /// Расширения поддерживаемые рабочей областью кода
        /// </summary>
        public static readonly IEnumerable<string> CodeWorkspaceExtensions = [".c", ".cpp", ".hpp", ".h", ".cc", ".cxx", ".cs", ".csx", ".csproj", ".razor", ".java", ".ts", ".js", ".go", ".json"];

        /// <summary>
        /// Неразобранные статусы: Undefined, Reopened, Conflicted
        /// </summary>
        public static readonly WarningStatusType[] UnmarkedStatuses =
        [
            WarningStatusType.Undefined,
            WarningStatusType.Reopened,
            WarningStatusType.Conflicted
        ];

        /// <summary>
        /// Разобранные статусы: Wontfix, FalsePositive, Resolved
        /// </summary>
        public static readonly WarningStatusType[] ProcessedStatuses =
        [
            WarningStatusType.Wontfix,
            WarningStatusType.FalsePositive,
            WarningStatusType.Resolved
        ];
    }
}
