using System.ComponentModel.DataAnnotations;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The one click sign up form: an account is created and signed in at once.
/// </summary>
public class SignUpOneClickModel
{
    /// <summary>
    /// The terms of use are accepted (the form checks it before sending).
    /// </summary>
    [Display(Name = "Conditions d'utilisation")]
    public bool Terms { get; set; }

    /// <summary>
    /// The reCAPTCHA token, set by the page in a hidden field.
    /// </summary>
    public string RecaptchaToken { get; set; } = string.Empty;
}
