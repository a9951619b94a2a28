/*
 * Wraps the conversation script, whose exports take the rendered conversation element directly.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class ConversationInterop : BaseInterop
{
    public ConversationInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "conversationInterop.js")
    { }

    /// <summary>
    /// Awaits the module, then calls "init" in one expression and returns the handle the script
    /// gives back for that element.
    /// </summary>
    public async Task<IJSObjectReference> InitAsync(ElementReference element)
        => await (await ModuleTask.Value).InvokeAsync<IJSObjectReference>("init", element);

    public async ValueTask ScrollToEndAsync(ElementReference element)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("scrollToEnd", element);
    }

    /// <summary>
    /// Differs from ScrollToEndAsync only in the export it calls, "scrollToNotReadOrToEnd".
    /// </summary>
    public async ValueTask ScrollToNotReadOrToEndAsync(ElementReference element)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("scrollToNotReadOrToEnd", element);
    }
}
