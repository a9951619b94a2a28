namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The side of the screen an offcanvas comes from; the name in lower case ends its Bootstrap class (offcanvas-start…).
/// </summary>
public enum OffcanvasPlacement
{
    /// <summary>
    /// From the start side (left in left-to-right).
    /// </summary>
    Start,

    /// <summary>
    /// From the end side (right in left-to-right).
    /// </summary>
    End,

    /// <summary>
    /// From the top.
    /// </summary>
    Top,

    /// <summary>
    /// From the bottom.
    /// </summary>
    Bottom,
}
