/*
 * Builds a hotkey label from a key and modifier flags, using UIUtils to get the Ctrl key name that
 * matches the user's MacOS flag.
 */
using Microsoft.AspNetCore.Components;

using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;

namespace BelraVex.Atlas.AtlasUILibrary.Components;


public partial class HotkeyText : ComponentBase
{
    [Inject] IUserContainer userContainer { get; set; }

    [Parameter]
    public bool Placeholder { get; set; }

    [Parameter]
    public bool CtrlKey { get; set; }

    [Parameter]
    public bool CtrlShiftKey { get; set; }

    [Parameter]
    public string Key { get; set; }

    string GetKeyCapture()
    {
        if (CtrlKey || CtrlShiftKey)
        {
            var ctrlKey = UIUtils.GetCtrlKeyName(userContainer.MacOS);

            // CtrlShiftKey takes precedence over CtrlKey when both are set, and the key is
            // upper-cased in every branch.
            return CtrlShiftKey
                ? $"{ctrlKey} + Shift + {Key.ToUpper()}"
                : $"{ctrlKey} + {Key.ToUpper()}";
        }

        return Key.ToUpper();
    }
}
