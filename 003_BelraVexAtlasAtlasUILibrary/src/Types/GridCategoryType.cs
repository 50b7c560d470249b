/*
 * Grid warning categories, each tagged with a WarningAnalyzer attribute that links it to a
 * core-library analyzer type. Values are explicit and run from zero to thirteen.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Attributes;

namespace BelraVex.Atlas.AtlasUILibrary.Types;

public enum GridCategoryType
{
    [WarningAnalyzer(WarningAnalyzerType.General)]
    General = 0,

    [WarningAnalyzer(WarningAnalyzerType.ExternalTools)]
    ExternalTools = 1,

    [WarningAnalyzer(WarningAnalyzerType.Optimization)]
    Optimization = 2,

    [WarningAnalyzer(WarningAnalyzerType.GOST)]
    GOST = 3,

    [WarningAnalyzer(WarningAnalyzerType.CWE)]
    CWE = 4,

    [WarningAnalyzer(WarningAnalyzerType.CERT)]
    CERT = 5,

    [WarningAnalyzer(WarningAnalyzerType.OWASP)]
    OWASP = 6,

    [WarningAnalyzer(WarningAnalyzerType.Viva64)]
    Viva64 = 7,

    [WarningAnalyzer(WarningAnalyzerType.MISRAC2012)]
    MISRAC2012 = 8,

    [WarningAnalyzer(WarningAnalyzerType.MISRAC2023)]
    MISRAC2023 = 9,

    [WarningAnalyzer(WarningAnalyzerType.MISRACpp2008)]
    MISRACpp2008 = 10,

    [WarningAnalyzer(WarningAnalyzerType.MISRACpp2023)]
    MISRACpp2023 = 11,

    /// <summary>
    /// Custom links to the CustomerSpecific analyzer type, so the names differ between the two
    /// enums.
    /// </summary>
    [WarningAnalyzer(WarningAnalyzerType.CustomerSpecific)]
    Custom = 12,

    /// <summary>
    /// Fails is tagged with the Unknown analyzer type.
    /// </summary>
    [WarningAnalyzer(WarningAnalyzerType.Unknown)]
    Fails = 13
}
