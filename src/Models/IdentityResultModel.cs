namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The result of an account operation.
/// </summary>
public class IdentityResultModel
{
    /// <summary>
    /// True when the operation succeeded.
    /// </summary>
    public bool Succeeded { get; set; }

    /// <summary>
    /// The errors when it did not.
    /// </summary>
    public List<IdentityResultErrorModel> Errors { get; set; } = [];
}
