using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

/// <summary>
/// Shows, hides and queries toasts, given as rendered elements, through the toast script.
/// </summary>
public class ToastInterop : BaseInterop
{
    public ToastInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "toastInterop.js")
    { }

    public async ValueTask ShowAsync(ElementReference element)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("show", element);
    }

    public async ValueTask HideAsync(ElementReference element)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("hide", element);
    }

    /// <summary>
    /// Returns the boolean the script's "isShown" reports for this element; nothing about the
    /// toast's state is cached here.
    /// </summary>
    public async ValueTask<bool> IsShownAsync(ElementReference element)
    {
        var module = await ModuleTask.Value;
        return await module.InvokeAsync<bool>("isShown", element);
    }
}
