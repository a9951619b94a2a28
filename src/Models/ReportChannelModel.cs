namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// The report channel modal: report a conversation and maybe leave it.
/// </summary>
public class ReportChannelModel
{
    /// <summary>
    /// Why the channel is reported.
    /// </summary>
    public string Reason { get; set; } = string.Empty;

    /// <summary>
    /// Also leave the channel and remove it.
    /// </summary>
    public bool LeaveAndRemove { get; set; }
}
