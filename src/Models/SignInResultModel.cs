namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The result of a sign in.
/// </summary>
public class SignInResultModel
{
    /// <summary>
    /// True when the user is signed in.
    /// </summary>
    public bool Succeeded { get; set; }

    /// <summary>
    /// True when the account is locked out.
    /// </summary>
    public bool IsLockedOut { get; set; }

    /// <summary>
    /// True when the account may not sign in (e.g. e-mail not confirmed).
    /// </summary>
    public bool IsNotAllowed { get; set; }

    /// <summary>
    /// True when a second factor is needed.
    /// </summary>
    public bool RequiresTwoFactor { get; set; }
}
