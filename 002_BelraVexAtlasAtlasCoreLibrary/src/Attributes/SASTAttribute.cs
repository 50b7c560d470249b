/*
 * Marks fields or properties with an optional Prefix and a Misra flag, both set only at
 * construction.
 */
using System;

namespace BelraVex.Atlas.AtlasCoreLibrary.Attributes;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SASTAttribute(string prefix = null, bool misra = false) : Attribute {
    public string Prefix { get; private set; } = prefix;
    public bool Misra { get; private set; } = misra;
}
