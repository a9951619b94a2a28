using ELDELIA.Blazor.Components.Models.Attributes;

namespace ELDELIA.Blazor.Components.Models.Dialog;

/// <summary>
/// The width of a modal dialog.
/// </summary>
public enum ModalSize
{
    /// <summary>
    /// Bootstrap's default width.
    /// </summary>
    Default,

    /// <summary>
    /// A small dialog.
    /// </summary>
    [CssClass("modal-sm")]
    Small,

    /// <summary>
    /// A large dialog.
    /// </summary>
    [CssClass("modal-lg")]
    Large,

    /// <summary>
    /// An extra large dialog.
    /// </summary>
    [CssClass("modal-xl")]
    ExtraLarge,
}
