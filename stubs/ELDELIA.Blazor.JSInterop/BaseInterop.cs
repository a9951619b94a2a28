// Stand-in for the maker's ELDELIA.Blazor.JSInterop package, which no registry serves: only the members the library calls.
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.JSInterop;

/// <summary>
/// Imports the JS module path/jsFileName on first use and disposes it with the interop
/// </summary>
public class BaseInterop : IAsyncDisposable
{
    public BaseInterop(IJSRuntime jsRuntime, string path, string jsFileName)
    {
        ModuleTask = new(() => jsRuntime.InvokeAsync<IJSObjectReference>("import", $"{path.TrimEnd('/')}/{jsFileName}").AsTask());
    }

    protected Lazy<Task<IJSObjectReference>> ModuleTask { get; }

    public async ValueTask DisposeAsync()
    {
        if (ModuleTask.IsValueCreated)
        {
            try
            {
                var module = await ModuleTask.Value;
                await module.DisposeAsync();
            }
            catch (JSDisconnectedException)
            {
            }
        }
    }
}
