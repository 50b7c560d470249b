/*
 * Attribute for properties and fields that tags them with one WarningAnalyzerType value, given to
 * the constructor and readable through Value.
 */
using System;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary.Attributes;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class WarningAnalyzerAttribute : Attribute
{
    public WarningAnalyzerType Value { get; set; }

    public WarningAnalyzerAttribute(WarningAnalyzerType value)
    {
        Value = value;
    }
}
