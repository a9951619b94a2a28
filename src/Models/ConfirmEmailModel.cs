namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The confirmation of a new e-mail address, from the link sent to it.
/// </summary>
public class ConfirmEmailModel
{
    /// <summary>
    /// The e-mail address to confirm.
    /// </summary>
    public string Email { get; set; } = string.Empty;

    /// <summary>
    /// The confirmation token of the link.
    /// </summary>
    public string Token { get; set; } = string.Empty;
}
