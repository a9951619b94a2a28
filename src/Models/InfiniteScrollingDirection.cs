namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// Where an infinite scrolling list loads more items.
/// </summary>
public enum InfiniteScrollingDirection
{
    /// <summary>
    /// At the bottom, when the end of the list is reached.
    /// </summary>
    Down,

    /// <summary>
    /// At the top, when the start of the list is reached (as in a conversation).
    /// </summary>
    Up,
}
