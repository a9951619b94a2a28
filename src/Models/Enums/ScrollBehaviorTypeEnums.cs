namespace ELDELIA.Blazor.Components.Models.Enums;

/// <summary>
/// How a scroll moves; the name in lower case is the browser's scroll behavior.
/// </summary>
public enum ScrollBehaviorTypeEnums
{
    /// <summary>
    /// An animated scroll ("smooth").
    /// </summary>
    Smooth,

    /// <summary>
    /// A jump in one step ("instant").
    /// </summary>
    Instant,

    /// <summary>
    /// As the CSS scroll-behavior of the page says ("auto").
    /// </summary>
    Auto,
}
