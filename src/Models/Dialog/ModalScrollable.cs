using ELDELIA.Blazor.Components.Models.Attributes;

namespace ELDELIA.Blazor.Components.Models.Dialog;

/// <summary>
/// Whether a long modal dialog scrolls its body or the page.
/// </summary>
public enum ModalScrollable
{
    /// <summary>
    /// The page scrolls.
    /// </summary>
    Default,

    /// <summary>
    /// The body of the dialog scrolls.
    /// </summary>
    [CssClass("modal-dialog-scrollable")]
    Scrollable,
}
