/*
 * Wraps the infinite scrolling script for InfiniteScrolling components. InitializeAsync hands over
 * the indicator element, the direction and a component reference, and returns a script-side
 * handle. The scroll methods each forward one element or id.
 */
using ELDELIA.Blazor.Components.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class InfiniteScrollingInterop : BaseInterop
{
    public InfiniteScrollingInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "infiniteScrollingInterop.js")
    { }

    /// <summary>
    /// The script watches lastItemIndicator and can call back through the component reference; the
    /// direction value is serialized as passed.
    /// </summary>
    public async Task<IJSObjectReference> InitializeAsync<T>(
        ElementReference lastItemIndicator,
        InfiniteScrollingDirection direction,
        DotNetObjectReference<InfiniteScrolling<T>> currentComponentReference
    )
    {
        var module = await ModuleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("initialize", lastItemIndicator, direction, currentComponentReference);
    }

    public async ValueTask ScrollToEndAsync(ElementReference element)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("scrollToEnd", element);
    }

    public async ValueTask ScrollToTopAsync(ElementReference element)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("scrollToTop", element);
    }

    /// <summary>
    /// Unlike the two methods above, this one finds its target by element id rather than by
    /// ElementReference.
    /// </summary>
    public async ValueTask ScrollIntoViewAsync(string id)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("scrollIntoView", id);
    }
}
