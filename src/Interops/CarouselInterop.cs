/*
 * Wraps the carousel script module for a Carousel component.
 */
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class CarouselInterop : BaseInterop
{
    public CarouselInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "carouselInterop.js")
    { }

    /// <summary>
    /// The component reference lets script call back into the carousel; addListeners is only passed
    /// through, and the caller keeps the returned handle.
    /// </summary>
    public async Task<IJSObjectReference> InitializeAsync<TItem>(string id, DotNetObjectReference<Carousel<TItem>> currentComponentReference, bool addListeners)
    {
        var module = await ModuleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("initialize", id, currentComponentReference, addListeners);
    }

    /// <summary>
    /// The carousel element and the index to move to are passed as given.
    /// </summary>
    public async ValueTask ToAsync(string id, int index)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("to", id, index);
    }
}
