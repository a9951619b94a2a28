using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

/// <summary>
/// Controls off-canvas panels by element id through the offcanvas script module. InitializeAsync
/// links the panel to an Offcanvas reference for callbacks and returns a handle. Show, hide and
/// toggle each pass just the id.
/// </summary>
public class OffcanvasInterop : BaseInterop
{
    public OffcanvasInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "offcanvasInterop.js")
    { }

    /// <summary>
    /// The returned handle is the script's object for this panel.
    /// </summary>
    public async Task<IJSObjectReference> InitializeAsync(string id, DotNetObjectReference<Offcanvas> currentComponentReference)
    {
        var module = await ModuleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("initialize", id, currentComponentReference);
    }

    public async ValueTask ShowAsync(string id)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("show", id);
    }

    public async ValueTask HideAsync(string id)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("hide", id);
    }

    public async ValueTask ToggleAsync(string id)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("toggle", id);
    }
}
