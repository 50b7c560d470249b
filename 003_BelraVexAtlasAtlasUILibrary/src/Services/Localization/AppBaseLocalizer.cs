/*
 * Returns localized strings from an injected IStringLocalizer<T>. A specific culture can be forced
 * only when that localizer is a CustomStringLocalizer<T>; otherwise the forced path returns null.
 */
using System.Globalization;
using Microsoft.Extensions.Localization;

namespace BelraVex.Atlas.AtlasUILibrary.Services.Localization;

public class AppBaseLocalizer<T>
{
    private readonly IStringLocalizer<T> _localizer;

    public AppBaseLocalizer(IStringLocalizer<T> localizer)
    {
        _localizer = localizer;
    }
    
    public string Localize(string str, params object[] arguments) {
        return _localizer.GetString(str, arguments);
    }
    
    /// <summary>
    /// A non-null culture sends the call to LocalizeForce. A null culture behaves like the overload
    /// above.
    /// </summary>
    public string Localize(string str, CultureInfo cultureInfo = null, params object[] arguments) {
        return cultureInfo != null ? LocalizeForce(cultureInfo, str, arguments) : _localizer.GetString(str, arguments);
    }

    /// <summary>
    /// The `as` cast gives null for any other localizer type, and `?.` then makes the whole result
    /// null instead of throwing.
    /// </summary>
    public string LocalizeForce(CultureInfo cultureInfo, string str, params object[] arguments) {
        return (_localizer as CustomStringLocalizer<T>)?.FindLocalizedStringForce(cultureInfo, str, arguments);
    }
}
