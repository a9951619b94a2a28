namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The password reset form: the new password with the e-mail address and the token of the reset link.
/// </summary>
public class ForgotPasswordResetModel : PasswordModel
{
    /// <summary>
    /// The e-mail address, from the query string of the link.
    /// </summary>
    public string Email { get; set; } = string.Empty;

    /// <summary>
    /// The reset token, from the query string of the link.
    /// </summary>
    public string Token { get; set; } = string.Empty;
}
