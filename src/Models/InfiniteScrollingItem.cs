namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// An item of an infinite scrolling list with the item before it.
/// </summary>
/// <typeparam name="T">The type of the items.</typeparam>
public class InfiniteScrollingItem<T>
{
    /// <summary>
    /// Creates the item.
    /// </summary>
    /// <param name="value">The item.</param>
    /// <param name="previous">The item before it, or the default value for the first one.</param>
    public InfiniteScrollingItem(T value, T? previous)
    {
        Value = value;
        Previous = previous;
    }

    /// <summary>
    /// The item.
    /// </summary>
    public T Value { get; }

    /// <summary>
    /// The item before it, or the default value for the first one.
    /// </summary>
    public T? Previous { get; }
}
