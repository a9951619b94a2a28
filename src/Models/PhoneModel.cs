using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models.Resources;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The change phone number form: the number, then the code sent to it.
/// </summary>
public class PhoneModel
{
    /// <summary>
    /// The mobile phone number.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Phone(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Phone))]
    [Display(Name = "Téléphone mobile")]
    public string PhoneNumber { get; set; } = string.Empty;

    /// <summary>
    /// The verification code received by SMS.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Display(Name = "Code de vérification")]
    public string Token { get; set; } = string.Empty;
}
