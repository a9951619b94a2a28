namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The report user modal: report a user and maybe block them.
/// </summary>
public class ReportUserModel
{
    /// <summary>
    /// Why the user is reported.
    /// </summary>
    public string Reason { get; set; } = string.Empty;

    /// <summary>
    /// Also block the user.
    /// </summary>
    public bool Block { get; set; }

    /// <summary>
    /// Hide the block choice (e.g. when the user is already blocked).
    /// </summary>
    public bool BlockDisabled { get; set; }
}
