namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// An emoji of the picker with its use by the user; two items are equal when their emoji is.
/// </summary>
public class EmojiItem
{
    /// <summary>
    /// The emoji itself.
    /// </summary>
    public string Emoji { get; set; } = string.Empty;

    /// <summary>
    /// How many times the user picked it.
    /// </summary>
    public int UseCount { get; set; }

    /// <summary>
    /// When the user picked it last (UTC).
    /// </summary>
    public DateTime LastUse { get; set; }

    /// <summary>
    /// Equal when the emoji is the same.
    /// </summary>
    public override bool Equals(object? obj)
        => obj is EmojiItem other && string.Equals(Emoji, other.Emoji, StringComparison.Ordinal);

    /// <summary>
    /// The hash of the emoji.
    /// </summary>
    public override int GetHashCode()
        => StringComparer.Ordinal.GetHashCode(Emoji ?? string.Empty);
}
