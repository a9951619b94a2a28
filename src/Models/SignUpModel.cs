using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models.Resources;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The sign up form.
/// </summary>
public class SignUpModel
{
    /// <summary>
    /// The user name; the form may hide it, so it is not required here.
    /// </summary>
    [Display(Name = "Nom d'utilisateur")]
    public string Username { get; set; } = string.Empty;

    /// <summary>
    /// The e-mail address.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [EmailAddress(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.EmailAddress))]
    [Display(Name = "Email")]
    public string Email { get; set; } = string.Empty;

    /// <summary>
    /// The password.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Display(Name = "Mot de passe")]
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// The terms of use are accepted (the form checks it before sending).
    /// </summary>
    [Display(Name = "Conditions d'utilisation")]
    public bool Terms { get; set; }
}
