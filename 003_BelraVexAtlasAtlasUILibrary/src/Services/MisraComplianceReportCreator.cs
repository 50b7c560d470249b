/*
 * Builds an HTML MISRA compliance report for one guideline set from a list of warnings and writes
 * it to savePath. Create takes the guideline table for the category and, if given, applies a GRP
 * recategorization file through ApplyGrpFile. It then counts each unresolved warning's SAST ids as
 * deviations or violations of the matching guideline, derives each guideline's compliance and the
 * overall verdict, and streams the HTML. GetGuidelineKey turns both GRP lines and SAST ids into
 * the keys looked up in the table, and GetCategory gives the effective category that the verdict
 * and summary use. Cancellation deletes the file and gives false, while a bad GRP file throws
 * AtlasError before anything is written.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Classes;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Services;

public partial class MisraComplianceReportCreator
{
    private readonly IWebHostEnvironment _webHost;

    /// <summary>
    /// Formats for the AtlasError messages of ApplyGrpFile; {0} is the 1-based line number in the
    /// GRP file.
    /// </summary>
    private const string _grpLineError = "Line {0} of the GRP file is not a guideline followed by its category: \"{1}\"";
    private const string _grpGuidelineError = "Line {0} of the GRP file names a guideline that {1} does not have: \"{2}\"";
    private const string _grpCategoryError = "Line {0} of the GRP file re-categorizes {1} from {2} to \"{3}\", which is not allowed";

    /// <summary>
    /// Ignores case, so the category word of a GRP line matches a description whatever its letter
    /// case.
    /// </summary>
    private static readonly Dictionary<string, MisraCategory> _categoriesByDescription =
        new(MisraComplianceConsts.MisraCategoriesByDescription, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Строка плана перекатегоризации (GRP): правило и его новая категория, например "Rule 17.7 Disapplied", "Dir 4.1 = Mandatory".
    /// </summary>
    [GeneratedRegex(@"^(?<type>Rule|Dir)\w*\W+(?<first>\d+)\W(?<second>\d+)(\W(?<third>\d+))?\W+(?<category>\w+)$", RegexOptions.IgnoreCase)]
    private static partial Regex GrpLineRegex();

    public MisraComplianceReportCreator(IWebHostEnvironment webHost)
    {
        _webHost = webHost;
    }

    /// <summary>
    /// Returns true once the report is written and false on cancellation. Other exceptions
    /// propagate, such as AtlasError from the GRP file, or KeyNotFoundException when the category
    /// has no entry in AnalyzerTypeByFilterCategories.
    /// </summary>
    public async Task<bool> Create(List<AtlasWarning> warnings, GridCategoryType category, string savePath,
        IBrowserFile? grpFile, CancellationToken token = default)
    {
        var table = MisraComplianceTables.CreateMisraTableByCategory(category);
        // The name of the guideline set, used in the GRP error text and written into the report;
        // any category other than the three listed falls back to C++ 2023.
        var guidelines = category switch
        {
            GridCategoryType.MISRAC2012 => MisraComplianceConsts.MisraCategoryC2012,
            GridCategoryType.MISRAC2023 => MisraComplianceConsts.MisraCategoryC2023,
            GridCategoryType.MISRACpp2008 => MisraComplianceConsts.MisraCategoryCpp2008,
            _ => MisraComplianceConsts.MisraCategoryCpp2023
        };

        try
        {
            // Applied before counting, because the Disapplied check and the verdict read the
            // effective category.
            if (grpFile is not null)
            {
                await ApplyGrpFile(table, guidelines, grpFile, token);
            }

            var analyzerType = UIConsts.AnalyzerTypeByFilterCategories[category];
            foreach (var warning in warnings)
            {
                if (warning.Status == WarningStatusType.Resolved || !warning.SASTValues.TryGetValue(analyzerType, out var sastIds))
                {
                    continue;
                }

                // Each id that maps to a guideline in this table adds to that guideline, so one
                // warning can count in several. Ids that do not parse, or that name another set's
                // guideline, are skipped.
                foreach (var sastId in sastIds)
                {
                    var match = AtlasUtils.MatchMisraSASTId(sastId);
                    if (!match.Success || !table.TryGetValue(GetGuidelineKey(match), out var data))
                    {
                        continue;
                    }

                    if (AtlasUtils.IsProcessedStatus(warning.Status))
                        data.DeviationsCount++;
                    else
                        data.ViolationsCount++;
                }
            }

            foreach (var data in table.Values)
            {
                // An effectively Disapplied guideline is Disapplied whatever its counts. Otherwise
                // the counts decide: 2 violations and 1 deviation give ViolationsDeviations, and
                // with no counts the value the table was created with stays.
                data.Compliance = GetCategory(data) == MisraCategory.Disapplied
                    ? MisraCompliance.Disapplied
                    : (data.ViolationsCount > 0, data.DeviationsCount > 0) switch
                    {
                        (true, true) => MisraCompliance.ViolationsDeviations,
                        (true, false) => MisraCompliance.Violations,
                        (false, true) => MisraCompliance.Deviations,
                        _ => data.Compliance
                    };
            }

            var violated = table.Values.Where(x => x.Compliance is MisraCompliance.Violations or MisraCompliance.ViolationsDeviations).ToList();
            var deviated = table.Values.Where(x => x.Compliance is MisraCompliance.Deviations or MisraCompliance.ViolationsDeviations).ToList();
            // Any violated Mandatory or Required guideline, or any deviated Mandatory one, makes
            // the report non-compliant. Advisory violations and deviated Required guidelines do
            // not.
            var compliant = !violated.Any(x => GetCategory(x) is MisraCategory.Mandatory or MisraCategory.Required)
                && !deviated.Any(x => GetCategory(x) == MisraCategory.Mandatory);
            // Empty parts are dropped to avoid a stray space; the result is empty when nothing was
            // violated or deviated.
            var summary = string.Join(" ", new[]
            {
                GetSummary(MisraComplianceConsts.MisraViolationOfText, violated),
                GetSummary(MisraComplianceConsts.MisraDeviationsOfText, deviated)
            }.Where(x => x.Length > 0));

            // savePath needs a directory part; a missing folder is created, and an existing file
            // is overwritten.
            Directory.CreateDirectory(Path.GetDirectoryName(savePath)!);
            await using var stream = new StreamWriter(savePath);

            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlHead);
            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlImageContainerStart);
            await stream.WriteAsync(UIUtils.WWWRootImageToBase64(_webHost, UIConsts.MisraLogoPath));
            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlImageContainerEnd);
            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlTitle);
            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlGuidelinesStart + guidelines + MisraComplianceConsts.MisraHtmlGuidelinesEnd);

            // Tests the warnings passed in, not the matched ones, so a list whose warnings are all
            // resolved still gets a compliant verdict and the no-deviations text.
            if (warnings.Count == 0)
            {
                await stream.WriteAsync(MisraComplianceConsts.MisraHtmlNoMisraFound);
            }
            else
            {
                await stream.WriteAsync(MisraComplianceConsts.MisraHtmlCheckingTool);
                await stream.WriteAsync(compliant ? MisraComplianceConsts.MisraHtmlResultCompliant : MisraComplianceConsts.MisraHtmlResultNotCompliant);
                await stream.WriteAsync(MisraComplianceConsts.MisraHtmlSummaryStart
                    + (summary.Length > 0 ? summary : MisraComplianceConsts.MisraSummaryNoDeviationsOrViolationsText)
                    + MisraComplianceConsts.MisraHtmlSummaryEnd);
            }

            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlComplianceTableStart);
            foreach (var data in table.Values)
            {
                token.ThrowIfCancellationRequested();

                await stream.WriteAsync($"<tr><td>{data.Guideline}</td><td>{data.DefaultCategory.GetDescription()}</td>"
                    + $"<td>{data.Recategorization.GetDescription()}</td><td>{GetComplianceText(data.Compliance)}</td></tr>");
            }

            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlComplianceTableEnd);
            await stream.WriteAsync(MisraComplianceConsts.MisraHtmlEnd);
        }
        catch (OperationCanceledException)
        {
            // Also reached when reading the GRP file is cancelled. The writer, declared inside the
            // try, has already been disposed here, so the file can be deleted.
            UIUtils.DeleteFileIfExists(savePath);

            return false;
        }

        return true;
    }

    private static async Task ApplyGrpFile(Dictionary<string, MisraComplianceData> table, string guidelines,
        IBrowserFile grpFile, CancellationToken token)
    {
        // The token lets cancellation stop the read; the default size limit of OpenReadStream
        // applies.
        using var reader = new StreamReader(grpFile.OpenReadStream(cancellationToken: token));

        var lineNumber = 0;
        while (await reader.ReadLineAsync(token) is { } line)
        {
            // Counted before blank lines are skipped, so error messages match the line numbers of
            // the file.
            lineNumber++;
            if (string.IsNullOrWhiteSpace(line))
            {
                continue;
            }

            // Trimmed because the pattern is anchored at both ends. "Dir 4.1 = Mandatory" gives
            // the key "Directive 4.1" and the category "Mandatory"; a third number, as in "Rule
            // 0.1.2 Advisory", is kept.
            var match = GrpLineRegex().Match(line.Trim());
            if (!match.Success)
            {
                throw new AtlasError(string.Format(_grpLineError, lineNumber, line));
            }

            var key = GetGuidelineKey(match);
            // Unlike an unknown SAST id, a guideline outside the set stops the whole report.
            if (!table.TryGetValue(key, out var data))
            {
                throw new AtlasError(string.Format(_grpGuidelineError, lineNumber, guidelines, key));
            }

            // Mandatory остаётся Mandatory, Required может стать только Mandatory, Advisory - любой категорией, в т.ч. Disapplied.
            var newCategoryText = match.Groups["category"].Value;
            // The >= test depends on the numeric order of MisraCategory; the only downward change
            // it lets through is Advisory to Disapplied. The check is against the default
            // category, not an earlier recategorization.
            if (!_categoriesByDescription.TryGetValue(newCategoryText, out var newCategory)
                || !(newCategory >= data.DefaultCategory
                     || data.DefaultCategory == MisraCategory.Advisory && newCategory == MisraCategory.Disapplied))
            {
                throw new AtlasError(string.Format(_grpCategoryError, lineNumber, key, data.DefaultCategory.GetDescription(), newCategoryText));
            }

            // A repeated guideline overwrites the earlier line's category.
            data.Recategorization = newCategory;
        }
    }

    /// <summary>
    /// Reads the named groups of either GrpLineRegex or the SAST id match, so both must use these
    /// names. "rule 8.4" gives "Rule 8.4", and "Directive 4.1" gives "Directive 4.1", since the
    /// type group matches only the Dir prefix.
    /// </summary>
    private static string GetGuidelineKey(Match match) =>
        (match.Groups["type"].Value.Equals("Dir", StringComparison.OrdinalIgnoreCase) ? "Directive " : "Rule ")
        + match.Groups["first"].Value + "." + match.Groups["second"].Value
        + (match.Groups["third"].Success ? "." + match.Groups["third"].Value : string.Empty);

    /// <summary>
    /// None means no GRP line changed the guideline.
    /// </summary>
    private static MisraCategory GetCategory(MisraComplianceData data) =>
        data.Recategorization == MisraCategory.None ? data.DefaultCategory : data.Recategorization;

    /// <summary>
    /// Two violated Required guidelines and one Advisory give start + "2" + RequiredText + "s, 1" +
    /// AdvisoryText + "."; categories with no guideline are left out.
    /// </summary>
    private static string GetSummary(string start, List<MisraComplianceData> guidelines)
    {
        var counts = new[]
            {
                (MisraCategory.Mandatory, MisraComplianceConsts.MisraMandatoryGuidelineText),
                (MisraCategory.Required, MisraComplianceConsts.MisraRequiredGuidelineText),
                (MisraCategory.Advisory, MisraComplianceConsts.MisraAdvisoryGuidelineText)
            }
            .Select(x => (Count: guidelines.Count(g => GetCategory(g) == x.Item1), Text: x.Item2))
            .Where(x => x.Count > 0)
            .Select(x => x.Count + x.Text + (x.Count > 1 ? "s" : string.Empty))
            .ToList();

        return counts.Count > 0 ? start + string.Join(", ", counts) + "." : string.Empty;
    }

    /// <summary>
    /// Values without their own text, such as Disapplied, are written as the enum name.
    /// </summary>
    private static string GetComplianceText(MisraCompliance compliance) => compliance switch
    {
        MisraCompliance.Deviations => MisraComplianceConsts.MisraDeviationsText,
        MisraCompliance.Violations => MisraComplianceConsts.MisraViolationsText,
        MisraCompliance.ViolationsDeviations => MisraComplianceConsts.MisraViolationsText + ", " + MisraComplianceConsts.MisraDeviationsText,
        MisraCompliance.NotSupported => MisraComplianceConsts.MisraNotSupportedText,
        _ => compliance.ToString()
    };
}
