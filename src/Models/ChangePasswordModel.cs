using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models.Resources;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The change password form: the current password and the new one with its confirmation.
/// </summary>
public class ChangePasswordModel : PasswordModel
{
    /// <summary>
    /// The current password ("-" when the form does not ask for it).
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Display(Name = "Mot de passe actuel")]
    public string CurrentPassword { get; set; } = string.Empty;
}
