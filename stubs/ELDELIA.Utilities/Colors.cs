// Stand-in for the maker's ELDELIA.Utilities package, which no registry serves: only the members the library calls.
namespace ELDELIA.Utilities;

public static class Colors
{
    private static readonly string[] _Palette =
    [
        "#e17076", "#faa774", "#a695e7", "#7bc862", "#6ec9cb", "#65aadd", "#ee7aae", "#c0873f", "#4e7fbf", "#2f9e77"
    ];

    /// <summary>
    /// A colour of the palette chosen from the name: the same name always gives the same colour
    /// </summary>
    public static string GetColorFromPalette(string? name)
    {
        // string.GetHashCode changes from run to run: this hash of the characters does not
        var hash = 0;
        foreach (var c in name ?? string.Empty)
        {
            hash = unchecked(hash * 31 + c);
        }
        return _Palette[(int)((uint)hash % _Palette.Length)];
    }
}
