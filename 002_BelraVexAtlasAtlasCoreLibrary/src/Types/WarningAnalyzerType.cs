/*
 * Defines warning review statuses and a flags enum of analyzer groups, some of which carry SAST
 * attributes.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Attributes;

namespace BelraVex.Atlas.AtlasCoreLibrary.Types;

/// <summary>
/// Undefined is listed first, so it has value 0 and is the default for this enum.
/// </summary>
public enum WarningStatusType {
    Undefined,
    Reopened,
    FalsePositive,
    Wontfix,
    Confirmed,
    Resolved,
    Conflicted,
    Unmarked

}

/// <summary>
/// Each member is a single bit, so values combine: General | OWASP = 4 | 512 = 516. Unknown is 1,
/// so no member has value 0.
/// </summary>
[Flags]
public enum WarningAnalyzerType {
    Unknown                     = 1 << 0,
    Viva64                      = 1 << 1,
    General                     = 1 << 2,
    Optimization                = 1 << 3,
    CustomerSpecific            = 1 << 4,
    /// <summary>
    /// The four MISRA members pass null and true to SAST, while OWASP, CWE, GOST and CERT pass a
    /// prefix constant and false.
    /// </summary>
    [SAST(null, true)]
    MISRAC2023                  = 1 << 5,
    [SAST(null, true)]
    MISRAC2012                  = 1 << 6,
    [SAST(null, true)]
    MISRACpp2023                = 1 << 7,
    [SAST(null, true)]
    MISRACpp2008                = 1 << 8,
    [SAST(AtlasConsts.SASTIdPrefixOWASP, false)]
    OWASP                       = 1 << 9,
    [SAST(AtlasConsts.SASTIdPrefixCWE, false)]
    CWE                         = 1 << 10,
    [SAST(AtlasConsts.SASTIdPrefixGOST, false)]
    GOST                        = 1 << 11,
    [SAST(AtlasConsts.SASTIdPrefixCERT, false)]
    CERT                        = 1 << 12,
    ExternalTools               = 1 << 13
}
