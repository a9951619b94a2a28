namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// A conversation channel with its loaded messages; two channels are equal when their id is.
/// </summary>
public class ChannelModel
{
    /// <summary>
    /// The id of the channel.
    /// </summary>
    public long ChannelId { get; set; }

    /// <summary>
    /// True for a group conversation (more than two members).
    /// </summary>
    public bool Group { get; set; }

    /// <summary>
    /// The loaded messages, oldest first.
    /// </summary>
    public LinkedList<MessageModel> Messages { get; set; } = new();

    /// <summary>
    /// Equal when the channel id is the same.
    /// </summary>
    public override bool Equals(object? obj)
        => obj is ChannelModel other && ChannelId == other.ChannelId;

    /// <summary>
    /// The hash of the channel id.
    /// </summary>
    public override int GetHashCode()
        => ChannelId.GetHashCode();
}
