/*
 * Wraps the scroll-to-top button script: it registers the button component with a visibility
 * threshold and scrolls the page to the top.
 */
using ELDELIA.Blazor.Components.Models.Enums;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class ScrollTopBtnInterop : BaseInterop
{
    public ScrollTopBtnInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "scrollTopBtnInterop.js")
    { }

    /// <summary>
    /// visibleAtY is the vertical offset passed to the script as the threshold, along with the
    /// component reference for callbacks.
    /// </summary>
    public async Task<IJSObjectReference> InitializeAsync(DotNetObjectReference<ScrollTopBtn> currentComponentReference, int visibleAtY)
    {
        var module = await ModuleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("initialize", currentComponentReference, visibleAtY);
    }

    public async ValueTask ScrollToTopAsync(ScrollBehaviorTypeEnums behavior)
    {
        var module = await ModuleTask.Value;
        // Sends the enum member's name in lowercase, not its numeric value.
        await module.InvokeVoidAsync("scrollToTop", behavior.ToString().ToLower());
    }
}
