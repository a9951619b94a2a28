// Stand-in for the maker's ELDELIA.Utilities package, which no registry serves: only the members the library calls.
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace ELDELIA.Utilities;

public static class EnumExtensions
{
    /// <summary>
    /// The <see cref="DisplayAttribute"/> of an enum value, or null when it has none
    /// </summary>
    public static DisplayAttribute? GetDisplayAttribute(this Enum value)
    {
        return value.GetType().GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>();
    }
}
