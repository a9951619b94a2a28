// Stand-in for the maker's ELDELIA.Blazor.JSInterop package, which no registry serves: only the members the library calls.
using System.Globalization;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.JSInterop.Languages;

public class LanguagesInterop(IJSRuntime jsRuntime) : BaseInterop(jsRuntime, "./_content/ELDELIA.Blazor.JSInterop", "languagesInterop.js")
{
    /// <summary>
    /// The browser's language (navigator.language), or null when it gives none that .NET knows
    /// </summary>
    public async ValueTask<CultureInfo?> GetLanguageAsync()
    {
        var name = await (await ModuleTask.Value).InvokeAsync<string?>("getLanguage");
        if (string.IsNullOrWhiteSpace(name))
            return null;
        try
        {
            return new CultureInfo(name);
        }
        catch (CultureNotFoundException)
        {
            return null;
        }
    }
}
