using System.ComponentModel.DataAnnotations;
using ELDELIA.Blazor.Components.Models.Resources;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The change user name form.
/// </summary>
public class ChangeUsernameModel
{
    /// <summary>
    /// The new user name.
    /// </summary>
    [Required(ErrorMessageResourceType = typeof(ValidationAttributeResx), ErrorMessageResourceName = nameof(ValidationAttributeResx.Required))]
    [Display(Name = "Nom d'utilisateur")]
    public string Username { get; set; } = string.Empty;
}
