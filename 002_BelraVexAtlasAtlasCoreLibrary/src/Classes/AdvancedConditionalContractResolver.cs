using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

/// <summary>
/// Advanced contract resolver that provides sophisticated property serialization control for JSON serialization.
/// Allows conditional ignoring of specific properties based on type and property name combinations.
/// </summary>
/// <remarks>
/// Initializes a new instance of the AdvancedConditionalContractResolver class with property ignoring rules.
/// </remarks>
/// <param name="targetType">The specific type containing the property to be conditionally ignored</param>
/// <param name="propertyName">The name of the property to ignore for the specified type</param>
/// <param name="shouldIgnore">Boolean flag indicating whether the specified property should be ignored during serialization</param>
public class AdvancedConditionalContractResolver(Type targetType, string propertyName, bool shouldIgnore) : DefaultContractResolver
{
    private readonly Type _targetType = targetType;
    private readonly string _propertyName = propertyName;
    private readonly bool _shouldIgnore = shouldIgnore;

    /// <summary>
    /// Creates JsonProperty instances with customized serialization behavior for members based on type and name matching.
    /// Examines each member during serialization mapping and applies ignore rules when the declaring type and property name match the configured values.
    /// </summary>
    /// <param name="member">The MemberInfo representing the property or field being serialized</param>
    /// <param name="memberSerialization">The MemberSerialization mode (Fields, OptOut, or OptIn)</param>
    /// <returns>A JsonProperty instance with customized serialization settings, potentially marked as ignored</returns>
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        var property = base.CreateProperty(member, memberSerialization);

        // Check if we should ignore this property
        if (_shouldIgnore && 
            member.DeclaringType == _targetType && 
            member.Name == _propertyName)
        {
            property.Ignored = true;
        }

        return property;
    }
}
