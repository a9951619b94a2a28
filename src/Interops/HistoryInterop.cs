/*
 * Exposes the back, forward, pushState, state and skipScroll functions of historyInterop.js to
 * .NET; each method first awaits the module from ModuleTask, then invokes its function by name.
 */
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class HistoryInterop(IJSRuntime jsRuntime) : BaseInterop(jsRuntime, "historyInterop.js")
{
    public async ValueTask BackAsync()
    {
        await (await ModuleTask.Value).InvokeVoidAsync("back");
    }

    public async ValueTask ForwardAsync()
    {
        await (await ModuleTask.Value).InvokeVoidAsync("forward");
    }

    public async ValueTask PushStateAsync(string state, string url)
    {
        await (await ModuleTask.Value).InvokeVoidAsync("pushState", state, url);
    }

    /// <summary>
    /// The JavaScript result is deserialized as a string.
    /// </summary>
    public async ValueTask<string> StateAsync()
    {
        return await (await ModuleTask.Value).InvokeAsync<string>("state");
    }
    
    public async ValueTask SkipScrollAsync()
    {
        await (await ModuleTask.Value).InvokeVoidAsync("skipScroll");
    }
}
