using ELDELIA.Blazor.Components.Models.Attributes;

namespace ELDELIA.Blazor.Components.Models.Dialog;

/// <summary>
/// Below which breakpoint a modal dialog fills the screen.
/// </summary>
public enum ModalFullscreen
{
    /// <summary>
    /// Never full screen.
    /// </summary>
    None,

    /// <summary>
    /// Always full screen.
    /// </summary>
    [CssClass("modal-fullscreen")]
    Always,

    /// <summary>
    /// Full screen below the sm breakpoint.
    /// </summary>
    [CssClass("modal-fullscreen-sm-down")]
    SmallDown,

    /// <summary>
    /// Full screen below the md breakpoint.
    /// </summary>
    [CssClass("modal-fullscreen-md-down")]
    MediumDown,

    /// <summary>
    /// Full screen below the lg breakpoint.
    /// </summary>
    [CssClass("modal-fullscreen-lg-down")]
    LargeDown,

    /// <summary>
    /// Full screen below the xl breakpoint.
    /// </summary>
    [CssClass("modal-fullscreen-xl-down")]
    ExtraLargeDown,

    /// <summary>
    /// Full screen below the xxl breakpoint.
    /// </summary>
    [CssClass("modal-fullscreen-xxl-down")]
    ExtraExtraLargeDown,
}
