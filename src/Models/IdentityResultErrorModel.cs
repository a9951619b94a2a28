namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// An error of an account operation.
/// </summary>
public class IdentityResultErrorModel
{
    /// <summary>
    /// The code of the error (e.g. "DuplicateEmail"), which the forms match to a field name.
    /// </summary>
    public string Code { get; set; } = string.Empty;

    /// <summary>
    /// The message shown to the user.
    /// </summary>
    public string Description { get; set; } = string.Empty;
}
