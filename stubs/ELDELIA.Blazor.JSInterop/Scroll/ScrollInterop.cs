// Stand-in for the maker's ELDELIA.Blazor.JSInterop package, which no registry serves: only the members the library calls.
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.JSInterop.Scroll;

public class ScrollInterop(IJSRuntime jsRuntime) : BaseInterop(jsRuntime, "./_content/ELDELIA.Blazor.JSInterop", "scrollInterop.js")
{
    /// <summary>
    /// Keeps the page where it is on the next history move, instead of the scroll that the navigation would make
    /// </summary>
    public async ValueTask CancelScrollAsync()
    {
        await (await ModuleTask.Value).InvokeVoidAsync("cancelScroll");
    }
}
