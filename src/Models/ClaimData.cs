namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// A claim of the user as kept in the local storage for offline use.
/// </summary>
public class ClaimData
{
    /// <summary>
    /// The claim type.
    /// </summary>
    public string Type { get; set; } = string.Empty;

    /// <summary>
    /// The claim value.
    /// </summary>
    public string Value { get; set; } = string.Empty;
}
