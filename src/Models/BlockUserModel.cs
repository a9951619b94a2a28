namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The block user modal: block a user and maybe report them.
/// </summary>
public class BlockUserModel
{
    /// <summary>
    /// Also report the user.
    /// </summary>
    public bool Report { get; set; }

    /// <summary>
    /// Why the user is reported.
    /// </summary>
    public string ReportReason { get; set; } = string.Empty;
}
