/*
 * Blazor component base that drops a parameter update when the incoming parameters match the last
 * accepted set, so unchanged input does not reach the base pipeline or cause a render.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace BelraVex.Atlas.AtlasUILibrary.Classes;

public class SmartRenderSetParameters : ComponentBase
{
    protected IReadOnlyDictionary<string, object> prevParameters;

    public override async Task SetParametersAsync(ParameterView parameters)
    {
        IReadOnlyDictionary<string, object> currentParameters = parameters.ToDictionary();
        // Passes on the first call, or when some incoming key is new or its value differs by
        // object.Equals; reference values without their own Equals compare by reference.
        if (prevParameters == null || currentParameters.Any(pair => !prevParameters.TryGetValue(pair.Key, out object value) || !object.Equals(pair.Value, value)))
        {
            // The accepted set is stored before the base call, so later updates compare against
            // it.
            prevParameters = currentParameters;
            await base.SetParametersAsync(parameters);
        }
    }
}
