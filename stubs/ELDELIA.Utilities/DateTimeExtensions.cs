// Stand-in for the maker's ELDELIA.Utilities package, which no registry serves: only the members the library calls.
using System.Globalization;

namespace ELDELIA.Utilities;

public static class DateTimeExtensions
{
    /// <summary>
    /// The long date in the current culture, as a day header of a conversation ("vendredi 18 décembre 2026")
    /// </summary>
    public static string ToLongDateSpentString(this DateTime date)
    {
        return date.ToString("D", CultureInfo.CurrentCulture);
    }
}
