/*
 * Builds a lookup table that maps each MISRA C:2023 rule identifier, written as a string such as
 * "Rule 8.10", to a pair of values: the rule's category (Mandatory, Required or Advisory) and a
 * compliance status (Compliant or NotSupported). The table exists only as the return value of one
 * private factory method, so only code inside the static partial class MisraComplianceTables can
 * build it. Nothing is cached here, and no state is shared between calls. Each call creates a new
 * dictionary and fills it from the literal entries below.
 */
using BelraVex.Atlas.AtlasUILibrary.Types;
using System.Collections.Generic;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public static partial class MisraComplianceTables
{
    /// <summary>
    /// Each call allocates a new, mutable Dictionary, so changes a caller makes never reach other
    /// callers. No comparer is passed, so lookups use the default case-sensitive string equality
    /// and keys must match exactly. For example, "Rule 8.10" is found, but "rule 8.10" and "Rule
    /// 8.010" are not. The collection initializer adds entries one at a time, so a duplicated key
    /// would throw ArgumentException on every call. Sorting keys as strings puts "Rule 10.1" before
    /// "Rule 2.1" and "Rule 8.10" before "Rule 8.2", so callers that need numeric rule order must
    /// compare the number parts.
    /// </summary>
    private static Dictionary<string, MisraComplianceData> CreateMisraTableC2023() => new()
    {
        { "Rule 1.1", new(MisraCategory.Required, MisraCompliance.NotSupported) },

        { "Rule 1.2", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },

        { "Rule 1.3", new(MisraCategory.Required, MisraCompliance.Compliant) },

        { "Rule 1.4", new(MisraCategory.Required, MisraCompliance.Compliant) },

        { "Rule 1.5", new(MisraCategory.Required, MisraCompliance.NotSupported) },

        { "Rule 2.1", new(MisraCategory.Required, MisraCompliance.Compliant) },

        { "Rule 2.2", new(MisraCategory.Required, MisraCompliance.NotSupported) },

        { "Rule 2.3", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 2.4", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },

        { "Rule 2.5", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 2.6", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 2.7", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 2.8", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 3.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 3.2", new(MisraCategory.Required, MisraCompliance.Compliant) },

        { "Rule 4.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 4.2", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 5.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.5", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.8", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 5.9", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 6.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 6.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 6.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 7.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 7.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 7.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 7.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 7.5", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 7.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.3", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 8.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.5", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.6", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 8.7", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 8.8", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.9", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 8.10", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.11", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 8.12", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.13", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 8.14", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.15", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 8.16", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 8.17", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 9.1", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 9.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 9.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 9.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 9.5", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 9.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 9.7", new(MisraCategory.Mandatory, MisraCompliance.NotSupported) },
        
        { "Rule 10.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 10.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 10.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 10.4", new(MisraCategory.Required, MisraCompliance.Compliant) },

        { "Rule 10.5", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 10.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 10.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 10.8", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.4", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 11.5", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 11.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.8", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.9", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 11.10", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 12.1", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 12.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 12.3", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 12.4", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 12.5", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 12.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 13.1", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 13.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 13.3", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 13.4", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 13.5", new(MisraCategory.Required, MisraCompliance.NotSupported) },

        { "Rule 13.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 14.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 14.2", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 14.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 14.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 15.1", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 15.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 15.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 15.4", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 15.5", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 15.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 15.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 16.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 16.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 16.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 16.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 16.5", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 16.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 16.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 17.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 17.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 17.3", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 17.4", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 17.5", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 17.6", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 17.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 17.8", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 17.9", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },

        { "Rule 17.10", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 17.11", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 17.12", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },

        { "Rule 17.13", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 18.1", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 18.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 18.3", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 18.4", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 18.5", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 18.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 18.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 18.8", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 18.9", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 18.10", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 19.1", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 19.2", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 20.1", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 20.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 20.3", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 20.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 20.5", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 20.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 20.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 20.8", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 20.9", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 20.10", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 20.11", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 20.12", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 20.13", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 20.14", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 21.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.3", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.5", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.8", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.9", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.10", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.11", new(MisraCategory.Advisory, MisraCompliance.Compliant) },
        
        { "Rule 21.12", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.13", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 21.14", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 21.15", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.16", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.17", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 21.18", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 21.19", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 21.20", new(MisraCategory.Mandatory, MisraCompliance.NotSupported) },
        
        { "Rule 21.21", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.22", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 21.23", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.24", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.25", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 21.26", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.1", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 22.2", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 22.3", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.4", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 22.5", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 22.6", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 22.7", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 22.8", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.9", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.10", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.11", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.12", new(MisraCategory.Mandatory, MisraCompliance.Compliant) },
        
        { "Rule 22.13", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 22.14", new(MisraCategory.Mandatory, MisraCompliance.NotSupported) },
        
        { "Rule 22.15", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.16", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.17", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.18", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.19", new(MisraCategory.Required, MisraCompliance.NotSupported) },
        
        { "Rule 22.20", new(MisraCategory.Mandatory, MisraCompliance.NotSupported) },
        
        { "Rule 23.1", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 23.2", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 23.3", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 23.4", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 23.5", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 23.6", new(MisraCategory.Required, MisraCompliance.Compliant) },
        
        { "Rule 23.7", new(MisraCategory.Advisory, MisraCompliance.NotSupported) },
        
        { "Rule 23.8", new(MisraCategory.Required, MisraCompliance.Compliant) }
    };
}
