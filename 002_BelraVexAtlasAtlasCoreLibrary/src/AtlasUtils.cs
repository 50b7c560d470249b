/*
 * Shared static helpers for the library: they rewrite file paths against a source-tree root, test
 * files against glob exclusions, sort comma-separated SAST identifiers by analyzer, recognise
 * report files by extension, split lists into batches, format dates by culture and compute hashes.
 * Most methods stand alone, but some build on each other. ApplySourceTreeRootToPath relies on
 * GetRelativePath and IsAbsolutePath. SetCodeHash fills a warning's CodePrev, CodeCurrent and
 * CodeNext, the same kind of values the GetPrimaryKeyHash variants take. The only shared state is
 * the platform flag, which is read once when the type is initialised.
 */
using Microsoft.CodeAnalysis.Sarif;
using Microsoft.Extensions.FileSystemGlobbing;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using BelraVex.Atlas.AtlasCoreLibrary.Attributes;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Services;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.PVSStudio.CommonTypes;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using PvsReportsLibrary.AnalyzerReport;
using PvsReportsLibrary.AnalyzerReport.Interfaces;
using BelraVex.PVSStudio.CommonTypes.JsonPvsReport;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace BelraVex.Atlas.AtlasCoreLibrary
{
    public static partial class AtlasUtils
    {
        /// <summary>
        /// Read once and used by IsAbsolutePath: on Linux or macOS, Windows drive-letter and UNC
        /// paths taken from reports still count as absolute.
        /// </summary>
        static bool _isWindows = OperatingSystem.IsWindows();

        [GeneratedRegex(AtlasConsts.SASTIdPrefixMISRA_Regex)]
        private static partial Regex MisraSASTIdRegex();

        /// <summary>
        /// ParseSASTValues reads this regex's group 1, comparing it with "C", and its optional
        /// group 2 as an integer year.
        /// </summary>
        [GeneratedRegex(AtlasConsts.SASTIdPrefixMISRA_RegexParsing)]
        private static partial Regex MisraSASTIdRegexParsing();

        /// <summary>
        /// Проверяет, относится ли статус к неразмеченным.
        /// </summary>
        /// <param name="status">Проверяемый статус.</param>
        /// <returns><c>true</c>, если статус неразмеченный; иначе <c>false</c>.</returns>
        public static bool IsUnmarkedStatus(WarningStatusType status) =>
            AtlasConsts.UnmarkedStatuses.Contains(status);

        /// <summary>
        /// Проверяет, относится ли статус к обработанным.
        /// </summary>
        /// <param name="status">Проверяемый статус.</param>
        /// <returns><c>true</c>, если статус обработанный; иначе <c>false</c>.</returns>
        public static bool IsProcessedStatus(WarningStatusType status) =>
            AtlasConsts.ProcessedStatuses.Contains(status);

        public static Match MatchMisraSASTId(string sastId) =>
            MisraSASTIdRegex().Match(sastId);

        public static Match MatchMisraSASTIdParsing(string sastId) =>
            MisraSASTIdRegexParsing().Match(sastId);

        /// <summary>
        /// Returns the trailing run of digits as a number. For "V501" the backward scan stops on
        /// 'V' at index 0 and "501" parses to 501. "V5X" ends in a non-digit and gives 0. An
        /// all-digit "123" leaves the index at -1 and parses in full. A digit run too long for int
        /// makes int.Parse throw.
        /// </summary>
        public static int ParseCodeNumber(string code)
        {
            if (string.IsNullOrEmpty(code))
                return 0;

            int lastDigitIndex = code.Length - 1;
            // The loop body is empty: it only moves the index left past the trailing digits,
            // stopping on the last non-digit or at -1.
            for (; lastDigitIndex >= 0 && char.IsDigit(code[lastDigitIndex]); lastDigitIndex--) ;

            // If the index never moved, the string has no trailing digit.
            if (!lastDigitIndex.Equals(code.Length - 1))
                return int.Parse(code.AsSpan(lastDigitIndex + 1));

            return 0;
        }

        /// <summary>
        /// Only converts separators; a null path is returned as null.
        /// </summary>
        public static string? NormalizePath(this string? path) => path?.Replace('\\', '/');

        /// <summary>
        /// If either argument is blank, the path is returned unchanged, so callers can pass a
        /// missing base without a guard.
        /// </summary>
        public static string? GetRelativePath(string? relativeTo, string? path)
        {
            if (string.IsNullOrWhiteSpace(relativeTo) || string.IsNullOrWhiteSpace(path))
                return path;

            return Path.GetRelativePath(relativeTo, path);
        }

        public static string NormalizeMessageForSuppressFile(string message, char replacementChar)
        {
            var stringBuilder = new System.Text.StringBuilder(message.Length);

            for (int i = 0; i < message.Length; i++)
                if (char.IsDigit(message[i]))
                {
                    int j = i;
                    for (; j < message.Length && char.IsDigit(message[j]); ++j) ;

                    // Moves i to the last character of the run, so the loop's i++ lands on the
                    // first character after it.
                    i = j - 1;
                    _ = stringBuilder.Append(replacementChar);
                }
                else if (char.IsWhiteSpace(message[i]))
                {
                    int j = i;
                    for (; j < message.Length && char.IsWhiteSpace(message[j]); ++j) ;

                    i = j - 1;
                    _ = stringBuilder.Append(' ');
                }
                else
                    _ = stringBuilder.Append(message[i]);


            return stringBuilder.ToString();
        }

        /// <summary>
        /// Russian-language cultures get day-first dotted dates. All others get month-first, and
        /// the '/' is replaced by the given culture's date separator.
        /// </summary>
        public static string DateToDayMonthYear(DateTime date, System.Globalization.CultureInfo cultureInfo) =>
            IsRuCulture(cultureInfo) ? date.ToString("dd.MM.yyyy") : date.ToString("MM/dd/yyyy", cultureInfo);

        public static string DateToDayMonthYearHourMinute(DateTime date, System.Globalization.CultureInfo cultureInfo) =>
            IsRuCulture(cultureInfo) ? date.ToString("dd.MM.yyyy HH:mm") : date.ToString("MM/dd/yyyy HH:mm", cultureInfo);

        /// <summary>
        /// Drops the time only when hour, minute and second are all zero; milliseconds are not
        /// checked. 00:00:30 therefore still prints as a date plus "00:00".
        /// </summary>
        public static string DateToDayMonthYearHourMinuteOrDateOnly(DateTime date, System.Globalization.CultureInfo cultureInfo)
        {
            if (date.Minute.Equals(0))
                if (date.Hour.Equals(0))
                    if (date.Second.Equals(0))
                        return DateToDayMonthYear(date, cultureInfo);


            return DateToDayMonthYearHourMinute(date, cultureInfo);
        }

        /// <summary>
        /// Compares language only, not region. Two nulls compare equal; one null against a real
        /// culture gives false.
        /// </summary>
        public static bool CultureTwoLettersIsSame(System.Globalization.CultureInfo? cultureInfo1, System.Globalization.CultureInfo? cultureInfo2) =>
            cultureInfo1?.TwoLetterISOLanguageName == cultureInfo2?.TwoLetterISOLanguageName;

        public static bool IsRuCulture(System.Globalization.CultureInfo? cultureInfo) =>
            CultureTwoLettersIsSame(cultureInfo, AtlasConsts.ruCulture);

        /// <summary>
        /// Checks run in a fixed order. With a loaded pvsmap, or an empty path, the path comes back
        /// unchanged. Marker-prefixed paths swap the marker for the root, and a blank root keeps
        /// the marker unless hideMarker is set. Otherwise the path is first made relative to
        /// basePath, and a relative result is resolved under sourceTreeRoot.
        /// </summary>
        public static string? ApplySourceTreeRootToPath(
            this string? filePath,
            string? sourceTreeRoot,
            bool hideMarker = false,
            string? basePath = null,
            bool pvsmapLoaded = false)
        {
            if (pvsmapLoaded || string.IsNullOrEmpty(filePath))
                return filePath;

            if (filePath.StartsWith(AtlasConsts.SourceTreeRootMarker))
            {
                if (!hideMarker && string.IsNullOrWhiteSpace(sourceTreeRoot))
                    return filePath;

                // Replace removes every occurrence of the marker, not just the prefix. With
                // hideMarker set and a blank root, combining with an empty string leaves the
                // remainder as a relative path.
                return Path.Combine(sourceTreeRoot ?? string.Empty, filePath.Replace(AtlasConsts.SourceTreeRootMarker, string.Empty).TrimStart('/', '\\'));
            }

            if (basePath != null)
                filePath = GetRelativePath(basePath, filePath);

            // GetFullPath also collapses "." and ".." segments in the combined path.
            if (!IsAbsolutePath(filePath) && !string.IsNullOrEmpty(sourceTreeRoot))
                return Path.GetFullPath(Path.Combine(sourceTreeRoot, filePath));

            return filePath;
        }

        /// <summary>
        /// On non-Windows hosts the framework checks do not accept "C:\x" or "\\server" as rooted,
        /// so IsWindowsAbsolutePath is added for those hosts.
        /// </summary>
        public static bool IsAbsolutePath(this string path) =>
            Path.IsPathRooted(path) || Path.IsPathFullyQualified(path) || (!_isWindows && IsWindowsAbsolutePath(path));

        /// <summary>
        /// Accepts a letter, a colon and a separator ("C:/a", "c:\a"), or two leading matching
        /// separators. "C:" alone, "C:foo" and "/\x" are rejected.
        /// </summary>
        public static bool IsWindowsAbsolutePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            var span = path.AsSpan();

            // C:/folder/foo or C:\\folder\\foo
            if (span.Length >= 3
                && ((span[0] >= 'A' && span[0] <= 'Z' || span[0] >= 'a' && span[0] <= 'z')
                && span[1] == ':'
                && (span[2] == '/' || span[2] == '\\')))
            {
                return true;
            }

            // \\server\share or //server/share
            if (span.Length >= 2)
            {
                if ((span[0] == '\\' && span[1] == '\\')
                    || (span[0] == '/' && span[1] == '/'))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes the path relative to rootPath before glob matching; with no root, the path is
        /// matched as given.
        /// </summary>
        public static bool IsFileExcluded(string absoluteFilePath, string? rootPath, List<string> excludedPaths)
        {
            if (String.IsNullOrEmpty(absoluteFilePath) || excludedPaths == null || excludedPaths.Count.Equals(0))
                return false;

            return IsFileExcluded(
                String.IsNullOrEmpty(rootPath)
                    ? absoluteFilePath
                    : Path.GetRelativePath(rootPath, absoluteFilePath),
                excludedPaths);
        }

        public static bool IsFileExcluded(string relativePath, List<string> excludedPaths)
        {
            if (String.IsNullOrEmpty(relativePath) || excludedPaths == null || excludedPaths.Count.Equals(0))
                return false;

            var matcher = new Matcher();
            matcher.AddInclude("**/*");
            matcher.AddExcludePatterns(excludedPaths);

            var result = matcher.Match(relativePath);
            return !result.HasMatches;
        }

        /// <summary>
        /// Splits the input on commas, trims entries and drops empty ones. Each entry goes under
        /// the first analyzer key, in the order of AtlasConsts.SASTValueByAnalyzerTypesKeys, that
        /// recognises it, so the key order decides overlapping prefixes. Recognised entries are
        /// grouped in result, duplicates included; unrecognised ones are returned. Blank input
        /// gives an empty list and an empty dictionary.
        /// </summary>
        public static List<string> ParseSASTValues(string sastId, out Dictionary<WarningAnalyzerType, List<string>> result)
        {
            result = new();
            var unknownSASTIds = new List<string>();

            if (string.IsNullOrWhiteSpace(sastId))
                return unknownSASTIds;

            var sastIdList = sastId.Split(
                ',',
                StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            foreach (var currentSAST in sastIdList)
            {
                WarningAnalyzerType? currentAnalyzer = null;
                foreach (var key in AtlasConsts.SASTValueByAnalyzerTypesKeys)
                {
                    SASTAttribute value = AtlasConsts.SASTValueByAnalyzerTypes[key];
                    if (value.Misra)
                    {
                        var match = MatchMisraSASTIdParsing(currentSAST);
                        // For a MISRA key a failed regex match moves on to the next key, and that
                        // key's Prefix is never tested.
                        if (!match.Success || match.Groups.Count < 2)
                            continue;

                        int? year = null;
                        if (match.Groups.Count > 2 && int.TryParse(match.Groups[2].Value, out var parsedYear))
                            year = parsedYear;

                        var isC = match.Groups[1].Value.Equals("C", StringComparison.OrdinalIgnoreCase);

                        // Only the year 2023 selects the 2023 standards. Group 1 "c" (case
                        // ignored) with year 2023 gives MISRAC2023; any other group 1 with no year
                        // gives MISRACpp2008.
                        currentAnalyzer = year == 2023
                            ? isC ? WarningAnalyzerType.MISRAC2023 : WarningAnalyzerType.MISRACpp2023
                            : isC ? WarningAnalyzerType.MISRAC2012 : WarningAnalyzerType.MISRACpp2008;

                        break;
                    }

                    if (currentSAST.StartsWith(value.Prefix, StringComparison.OrdinalIgnoreCase))
                    {
                        currentAnalyzer = key;
                        break;
                    }
                }

                if (currentAnalyzer != null)
                {
                    // Each analyzer's list is created on first use.
                    if (!result.TryGetValue(currentAnalyzer.Value, out var sastByAnalyzer))
                    {
                        sastByAnalyzer = new List<string>();
                        result[currentAnalyzer.Value] = sastByAnalyzer;
                    }

                    sastByAnalyzer.Add(currentSAST);
                }
                else
                {
                    unknownSASTIds.Add(currentSAST);
                }
            }

            return unknownSASTIds;
        }

        /// <summary>
        /// The string switch is ordinal and case-sensitive, so an upper-case extension gives null.
        /// Both settings wrap textReader in a factory that returns that same reader instance.
        /// </summary>
        public static AnalyzerReportReaderSettings? GetAnalyzerReportFormatByExtension(string filePath, TextReader textReader)
        {
            return Path.GetExtension(filePath) switch
            {
                AtlasConsts.PVSLogJsonExtension => new JsonReportReaderReaderSettings(() => textReader, new JsonSerializerSettings
                {
                    ContractResolver = new AdvancedConditionalContractResolver(typeof(Warning), "AnalyzedSourceFiles", true),
                }),
                AtlasConsts.PVSLogExtension => new PlogReportReaderReaderSettings(() => textReader),
                _ => null
            };
        }

        public static bool IsPossiblyPVSReportFileExtension(string filePath) =>
            AtlasConsts.PVSGridSupportedExtensions.Contains(Path.GetExtension(filePath));

        /// <summary>
        /// A JSON file counts only if its leading lines also pass the keyword check, while SARIF
        /// and binlog count on extension alone.
        /// </summary>
        public static bool IsReportFile(string filePath) =>
            IsPVSLogFile(filePath) || IsPVSMapFile(filePath) || IsPVSLogJsonFile(filePath) || IsExternalToolsReportFile(filePath);

        public static bool IsPVSLogFile(string filePath) => AtlasConsts.PVSLogExtension.Equals(Path.GetExtension(filePath));
        public static bool IsSarifFile(string filePath) => AtlasConsts.SarifExtension.Equals(Path.GetExtension(filePath));
        public static bool IsBinlogFile(string filePath) => AtlasConsts.BinlogExtension.Equals(Path.GetExtension(filePath));
        public static bool IsExternalToolsReportFile(string filePath) =>
            IsSarifFile(filePath) || IsBinlogFile(filePath);
        public static bool IsPVSMapFile(string filePath) =>
            AtlasConsts.PVSMapExtension.Equals(Path.GetExtension(filePath));
        /// <summary>
        /// The &amp;&amp; short-circuits, so the file is opened only when the extension already
        /// matches.
        /// </summary>
        public static bool IsPVSLogJsonFile(string filePath) => AtlasConsts.PVSLogJsonExtension.Equals(Path.GetExtension(filePath)) &&
            CheckKeywordsInFirstLines(filePath, AtlasConsts.PVSLogJsonVersionKey, AtlasConsts.PVSLogJsonWarningsKey);

        /// <summary>
        /// Each keyword is a plain substring search over the joined lines. Any exception, such as a
        /// missing or locked file, gives false instead of propagating.
        /// </summary>
        private static bool CheckKeywordsInFirstLines(string filePath, params IEnumerable<string> keywords)
        {
            try
            {
                List<string>? firstLines = ReadFirstLines(filePath, AtlasConsts.PVSLogJsonReadLinesCount);
                string allLines = string.Join(Environment.NewLine, firstLines);
                return keywords.All(allLines.Contains);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stops early at end of file, so it may return fewer than lineCount lines. The reader is
        /// disposed by the using block.
        /// </summary>
        private static List<string> ReadFirstLines(string filePath, int lineCount)
        {
            List<string> lines = new List<string>();

            using (var reader = new System.IO.StreamReader(filePath))
            {
                for (int i = 0; i < lineCount; i++)
                {
                    string line = reader.ReadLine();
                    if (line == null)
                        break;

                    lines.Add(line);
                }

                return lines;
            }
        }

        /// <summary>
        /// Breaks down the supplied path string into its constituent path elements,
        /// such as the root, directories, and file, ordered from the deepest element to the root.
        /// </summary>
        public static IEnumerable<string> GetAllPaths(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
                return Array.Empty<string>();

            try
            {
                char[] separators = [Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar];

                List<string> allPaths = [];

                // Marker-based paths use the marker plus "/" as their root, so the marker is
                // emitted as the outermost element.
                string? pathRoot = fullPath.Contains(AtlasConsts.SourceTreeRootMarker)
                            ? $"{AtlasConsts.SourceTreeRootMarker}/"
                            : Path.GetPathRoot(fullPath);
                var relativePath = GetRelativePath(pathRoot, fullPath);

                if (!string.IsNullOrEmpty(pathRoot))
                    allPaths.Add(NormalizePath(pathRoot));

                var paths = relativePath.Split(separators);
                for (int i = 0; i < paths.Length; i++)
                {
                    // Builds the cumulative prefix of the first i+1 segments. For
                    // "/src/app/main.cpp" on Unix this yields "/src", "/src/app",
                    // "/src/app/main.cpp" after the root "/".
                    var subPath = Path.Combine(pathRoot, Path.Combine(paths.Take(i + 1).ToArray()));
                    if (!string.IsNullOrEmpty(subPath))
                    {
                        // Every element except the last gets a trailing slash to mark it as a
                        // directory. The reversed example reads "/src/app/main.cpp", "/src/app/",
                        // "/src/", "/".
                        if (!i.Equals(paths.Length - 1))
                            allPaths.Add(NormalizePath($"{subPath}/"));
                        else
                            allPaths.Add(NormalizePath(subPath));
                    }
                }
                allPaths.Reverse();
                return allPaths;
            }
            catch
            {
                // Any failure while splitting or combining, including a null root passed to
                // Path.Combine, gives an empty sequence.
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Pooling=false asks the provider not to keep closed connections in a pool.
        /// </summary>
        public static string GetDbConnectionString(string filePath) =>
            $"Data Source={filePath};Pooling=false";

        /// <summary>
        /// Uses System.Text.Json with default options; any serialization exception gives null.
        /// </summary>
        public static string? SerializeOrDefault(this object? obj)
        {
            try
            {
                return System.Text.Json.JsonSerializer.Serialize(obj, options: null);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Any parse failure gives default(T), which is null for reference types and zero for value
        /// types, so a failure looks the same as JSON "null".
        /// </summary>
        public static T? DeserializeOrDefault<T>(string str)
        {
            try
            {
                return System.Text.Json.JsonSerializer.Deserialize<T>(str, options: null);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Разбивает список на списки не превышающие заданный размер
        /// </summary>
        public static List<List<T>> GetBatchesBySize<T>(List<T> items, int batchSize)
        {
            // Uses ceiling division: 10 items with batchSize 4 give 3 batches of 4, 4 and 2. An
            // empty list gives no batches.
            var totalBatchCount = (int)Math.Ceiling((double)items.Count / batchSize);
            List<List<T>> totalSlicedBatches = [];
            for (int i = 0; i < totalBatchCount; i++)
            {
                var startIndex = i * batchSize;
                var endIndex = Math.Min((i + 1) * batchSize, items.Count);
                var slicedBatch = items.Slice(startIndex, endIndex - startIndex);
                // The collection expression wraps the slice, so AddRange adds it as one element
                // instead of flattening its items.
                totalSlicedBatches.AddRange([slicedBatch]);
            }

            return totalSlicedBatches;
        }

        /// <summary>
        /// Разбивает список на списки суммарно в заданное количество списков
        /// </summary>
        public static List<List<T>> GetBatchesByTotalCount<T>(this List<T> items, int totalBatchCount, int batchThreshold)
        {
            // At or below batchThreshold, all items go into one batch. Above it, the list is cut
            // into exactly totalBatchCount batches of ceiling size. With 10 items and 6 batches
            // the size is 2, which gives five batches of 2 and a final empty one.
            var actualTotalBatchCount = 1;
            var internalBatchCount = items.Count;

            if (items.Count > batchThreshold)
            {
                actualTotalBatchCount = totalBatchCount;
                internalBatchCount = (int)Math.Ceiling((double)items.Count / actualTotalBatchCount);
            }

            List<List<T>> totalSlicedBatches = [];
            for (int i = 0; i < actualTotalBatchCount; i++)
            {
                // Clamping the start keeps Slice in range when the earlier batches have already
                // used every item.
                var startIndex = Math.Min(i * internalBatchCount, items.Count);
                var endIndex = Math.Min((i + 1) * internalBatchCount, items.Count);
                var slicedBatch = items.Slice(startIndex, endIndex - startIndex);
                totalSlicedBatches.AddRange([slicedBatch]);
            }

            return totalSlicedBatches;
        }

        /// <summary>
        /// ASCII encoding turns every non-ASCII character into '?' before hashing, unlike the UTF-8
        /// SHA-256 overload. All hash helpers return upper-case hex.
        /// </summary>
        public static string GenerateSha1(string input) => GenerateSha1(System.Text.Encoding.ASCII.GetBytes(input));

        public static string GenerateSha1(byte[] inputBytes) => Convert.ToHexString(SHA1.HashData(inputBytes));

        public static string GenerateSha256(string input) => GenerateSha256(System.Text.Encoding.UTF8.GetBytes(input));

        /// <summary>
        /// Only this variant normalises the message, with digit runs replaced by a NUL character,
        /// and turns a null message into an empty one. The fields are joined with no separator
        /// before SHA-256.
        /// </summary>
        public static string GetPrimaryKeyHash(string message, string fileName, string code, uint codePrev, uint codeCurrent, uint codeNext)
        {
            message = NormalizeMessageForSuppressFile(message ?? string.Empty, (char)0);
            return GenerateSha256($"{fileName}{code}{message}{codePrev}{codeCurrent}{codeNext}");
        }

        /// <summary>
        /// Same layout as GetPrimaryKeyHash, but with the project in place of the file name and the
        /// message hashed as given.
        /// </summary>
        public static string GetPrimaryKeyHashByProject(string message, string project, string code, uint codePrev, uint codeCurrent, uint codeNext)
        {
            return GenerateSha256($"{project}{code}{message}{codePrev}{codeCurrent}{codeNext}");
        }

        /// <summary>
        /// Adds the line number after the file name; a null lineNumber adds nothing to the string.
        /// </summary>
        public static string GetPrimaryKeyHashExactly(string message, string fileName, string code, uint codePrev, uint codeCurrent, uint codeNext, long? lineNumber)
        {
            return GenerateSha256($"{fileName}{lineNumber}{code}{message}{codePrev}{codeCurrent}{codeNext}");
        }

        public static string GenerateSha256(byte[] inputBytes) => Convert.ToHexString(SHA256.HashData(inputBytes));

        public static string GenerateMd5(string input) => GenerateMd5(System.Text.Encoding.ASCII.GetBytes(input));

        public static string GenerateMd5(byte[] inputBytes) => Convert.ToHexString(MD5.HashData(inputBytes));

        /// <summary>
        /// Uses each warning's first position as a 1-based line and reads the file up to one line
        /// past the largest, so the next line is there to hash. Warnings with no positions are left
        /// untouched. It returns false only when the read returns null.
        /// </summary>
        public static async Task<bool> SetCodeHash(string filePath, IEnumerable<AtlasWarning> warnings,
            LocalOSProvider osProvider, CancellationToken token = default)
        {
            var lineByWarnings = warnings.Where(w => w.Positions.Count > 0)
                .ToDictionary(w => w, w => w.Positions.First().LineNumber);
            if (lineByWarnings.Count.Equals(0))
                return true;

            var lastLineToRead = lineByWarnings.Values.Max() + 1;
            var lines = await osProvider.ReadFileToLine(filePath, lastLineToRead, token);
            if (lines == null)
                return false;

            foreach (var lineByWarning in lineByWarnings)
            {
                uint codePrev = 0;
                uint codeCurrent = 0;
                uint codeNext = 0;
                if (lines.Count > 0 && lineByWarning.Value <= lines.Count)
                {
                    if (lineByWarning.Value > 1)
                        codePrev = ErrorInfo.GetHashCodePVS(lines[lineByWarning.Value - 2]);

                    codeCurrent = ErrorInfo.GetHashCodePVS(lines[lineByWarning.Value - 1]);
                    if (lineByWarning.Value < lines.Count)
                        codeNext = ErrorInfo.GetHashCodePVS(lines[lineByWarning.Value]);
                }

                lineByWarning.Key.CodePrev = codePrev;
                lineByWarning.Key.CodeCurrent = codeCurrent;
                lineByWarning.Key.CodeNext = codeNext;
            }

            return true;
        }

        /// <summary>
        /// Locations without a URI are skipped, so the list can be shorter than Locations; a null
        /// result gives an empty list.
        /// </summary>
        public static List<string> GetSarifResultFilePaths(Result result)
        {
            var filePaths = new List<string>();

            if (result?.Locations == null)
                return filePaths;

            return result.Locations
                .Where(loc => loc?.PhysicalLocation?.ArtifactLocation?.Uri != null)
                .Select(loc => GetUriFilePath(loc.PhysicalLocation.ArtifactLocation?.Uri)!)
                .ToList();
        }

        /// <summary>
        /// Looks only at the first location; returns null when it or its URI is missing.
        /// </summary>
        public static string? GetSarifResultFileName(Result result)
        {
            Uri? uri = result.Locations
                ?.FirstOrDefault()
                ?.PhysicalLocation
                ?.ArtifactLocation
                ?.Uri;

            return GetUriFilePath(uri);
        }

        /// <summary>
        /// Relative URIs come back exactly as written. Absolute ones use LocalPath, which gives the
        /// platform path with percent-escapes decoded.
        /// </summary>
        public static string? GetUriFilePath(Uri? uri)
        {
            if (uri == null)
                return null;

            if (!uri.IsAbsoluteUri)
                return uri.OriginalString;

            return uri.LocalPath;
        }
    }
}
