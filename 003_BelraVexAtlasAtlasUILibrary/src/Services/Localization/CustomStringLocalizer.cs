/*
 * Looks up strings in the resources embedded for the component type, using the culture the user
 * container holds at each lookup unless a culture is passed in. Every lookup builds a new
 * ResourceManager; lookup or formatting errors are caught and turned into entries marked as not
 * found.
 */
using Microsoft.Extensions.Localization;
using System.Globalization;
using System.Reflection;
using System.Resources;

using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

namespace BelraVex.Atlas.AtlasUILibrary.Services.Localization
{
    /// <summary>
    /// Reads values from custom localization storage (mostly, from database).
    /// </summary>
    /// <typeparam name="TComponent">
    /// A .NET Blazor component that gets access to the localization.
    /// </typeparam>
    public class CustomStringLocalizer<TComponent> : IStringLocalizer<TComponent>
        where TComponent : notnull
    {
        /// <summary>
        /// Its CultureInfo is read on every lookup, so a culture change applies to the next string
        /// without recreating the localizer.
        /// </summary>
        private readonly IUserContainer _userContainer;

        /// <summary>
        /// Assembly of the component that the localizer instance is created for.
        /// </summary>
        private readonly Assembly _componentAssembly;

        private readonly string _componentFullName;

        public CustomStringLocalizer(IUserContainer userContainer)
        {
            _userContainer = userContainer;
            _componentAssembly = typeof(TComponent).Assembly;
            // The full type name serves as the resource base name, so resources must be embedded
            // under that name in the component's assembly.
            _componentFullName = typeof(TComponent).FullName!;
        }

        public LocalizedString this[string name] =>
            FindLocalizedString(name);

        public LocalizedString this[string name, params object[] arguments] =>
            FindLocalizedString(name, arguments);

        public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures)
        {
            ResourceManager rm = CreateResourceManager();
            List<LocalizedString> strings = [];
            try
            {
                strings = rm.GetResourceSet(_userContainer.CultureInfo, true, true)
                    .Cast<System.Collections.DictionaryEntry>()
                    .Select((item) => new LocalizedString((string)item.Key, (string)item.Value!, false, _componentFullName))
                    .ToList();
            }
            catch
            {
                // The failed assignment leaves the list empty, so the result is one entry with
                // empty name and value marked as not found.
                strings.Add(new LocalizedString(string.Empty, string.Empty, true, _componentFullName));
            }

            return strings;
        }

        public LocalizedString FindLocalizedStringForce(CultureInfo cultureInfo, string name, params object[] arguments)
        {
            return FindLocalizedStringInternal(cultureInfo, name, arguments);
        }

        private LocalizedString FindLocalizedString(string name, object[]? arguments = null)
        {
            return FindLocalizedStringInternal(_userContainer.CultureInfo, name, arguments);
        }

        private LocalizedString FindLocalizedStringInternal(CultureInfo cultureInfo, string name, params object[]? arguments)
        {
            ResourceManager rm = CreateResourceManager();
            try
            {
                // GetString yields null for an unknown key, which makes string.Format or the
                // LocalizedString constructor throw, so a missing key ends in the catch.
                string value = rm.GetResourceSet(cultureInfo, true, true).GetString(name)!;
                if (arguments is not null && arguments.Length != 0)
                {
                    // Example: "Found {0} items" with [3] gives "Found 3 items"; the plain indexer
                    // passes no arguments and leaves braces unchanged.
                    value = string.Format(value, arguments);
                }
                return new LocalizedString(name, value, false, _componentFullName);
            }
            catch
            {
                return new LocalizedString(name, string.Empty, true, _componentFullName);
            }
        }

        private ResourceManager CreateResourceManager()
        {
            return new ResourceManager(_componentFullName, _componentAssembly);
        }
    }
}
