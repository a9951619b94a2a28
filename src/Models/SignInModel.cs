using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models.Resources;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The sign in form.
/// </summary>
public class SignInModel
{
    /// <summary>
    /// The user name.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Display(Name = "Nom d'utilisateur")]
    public string Username { get; set; } = string.Empty;

    /// <summary>
    /// The password.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Display(Name = "Mot de passe")]
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// Keep the user signed in.
    /// </summary>
    [Display(Name = "Se souvenir de moi")]
    public bool RememberMe { get; set; }
}
