using System.Reflection;

namespace ELDELIA.Blazor.Components.Models.Attributes;

/// <summary>
/// Gives an enum value the CSS classes (Bootstrap) it stands for.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public sealed class CssClassAttribute : Attribute
{
    /// <summary>
    /// Creates the attribute with the CSS classes of the value.
    /// </summary>
    public CssClassAttribute(params string[] cssClasses)
    {
        CssClasses = cssClasses;
    }

    /// <summary>
    /// The CSS classes of the value.
    /// </summary>
    public IReadOnlyList<string> CssClasses { get; }

    /// <summary>
    /// The CSS classes given to an enum value, or none when the value has no <see cref="CssClassAttribute"/>.
    /// </summary>
    public static IEnumerable<string> GetCssClasses(Enum value)
    {
        ArgumentNullException.ThrowIfNull(value);
        var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<CssClassAttribute>();
        return attribute?.CssClasses ?? [];
    }

    /// <summary>
    /// The CSS classes given to an enum value, separated by spaces (empty when it has none).
    /// </summary>
    public static string GetCssClassesToString(Enum value)
        => string.Join(' ', GetCssClasses(value));
}
