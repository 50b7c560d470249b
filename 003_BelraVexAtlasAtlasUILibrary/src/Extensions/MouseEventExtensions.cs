/*
 * Classifies Blazor mouse events by the DOM button code: 0 is left, 1 is middle, 2 is right.
 */
namespace BelraVex.Atlas.AtlasUILibrary.Extensions;

using Microsoft.AspNetCore.Components.Web;

/// <summary>
///     Класс методов расширения для <see cref="MouseEventArgs"/>
/// </summary>
public static class MouseEventExtensions
{
    /// <summary>
    /// Detail is the browser's click count, so a count of 2 or more on the left button counts as a
    /// double click.
    /// </summary>
    public static bool IsLeftDoubleClick(this MouseEventArgs args) => args.IsLeftClick() && args.Detail > 1;
    
    public static bool IsLeftClick(this MouseEventArgs args) => args.Button.Equals(0);
    
    public static bool IsRightClick(this MouseEventArgs args) => args.Button.Equals(2);
    
    public static bool IsMiddleClick(this MouseEventArgs args) => args.Button.Equals(1);
}
