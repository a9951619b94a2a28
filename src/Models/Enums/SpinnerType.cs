using ELDELIA.Blazor.Components.Models.Attributes;

namespace ELDELIA.Blazor.Components.Models.Enums;

/// <summary>
/// The kinds of Bootstrap spinner.
/// </summary>
public enum SpinnerType
{
    /// <summary>
    /// A spinning border.
    /// </summary>
    [CssClass("spinner-border")]
    Border,

    /// <summary>
    /// A small spinning border.
    /// </summary>
    [CssClass("spinner-border", "spinner-border-sm")]
    BorderSM,

    /// <summary>
    /// A growing circle.
    /// </summary>
    [CssClass("spinner-grow")]
    Grow,

    /// <summary>
    /// A small growing circle.
    /// </summary>
    [CssClass("spinner-grow", "spinner-grow-sm")]
    GrowSM,
}
