using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models.Resources;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// A new password and its confirmation.
/// </summary>
public class PasswordModel
{
    /// <summary>
    /// The new password.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Display(Name = "Mot de passe")]
    public string Password { get; set; } = string.Empty;

    /// <summary>
    /// The new password typed again.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Compare(nameof(Password), ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Compare))]
    [Display(Name = "Confirmation mot de passe")]
    public string PasswordConfirm { get; set; } = string.Empty;
}
