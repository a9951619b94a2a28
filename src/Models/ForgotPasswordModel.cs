using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models.Resources;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The forgotten password form: the e-mail address to send the reset link to.
/// </summary>
public class ForgotPasswordModel
{
    /// <summary>
    /// The e-mail address.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [EmailAddress(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.EmailAddress))]
    [Display(Name = "Email")]
    public string Email { get; set; } = string.Empty;
}
