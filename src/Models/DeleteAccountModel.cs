using System.ComponentModel.DataAnnotations;

namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The request to delete the account of the user.
/// </summary>
public class DeleteAccountModel
{
    /// <summary>
    /// The password of the user, to confirm the deletion.
    /// </summary>
    [Display(Name = "Mot de passe")]
    public string Password { get; set; } = string.Empty;
}
