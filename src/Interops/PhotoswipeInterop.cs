/*
 * Drives a photo viewer over the images inside a container element, found by id, through the
 * photoswipe script.
 */
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class PhotoswipeInterop : BaseInterop
{
    public PhotoswipeInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "photoswipeInterop.js")
    { }

    /// <summary>
    /// children is a CSS selector for the image elements inside the container, ".ps-img" by
    /// default; all three methods share this default.
    /// </summary>
    public async ValueTask InitAsync(string id, string children = ".ps-img")
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("init", id, children);
    }

    /// <summary>
    /// Shares InitAsync's parameters and only calls a different export.
    /// </summary>
    public async ValueTask OpenFirstAsync(string id, string children = ".ps-img")
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("openFirst", id, children);
    }

    public async ValueTask OpenLastAsync(string id, string children = ".ps-img")
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("openLast", id, children);
    }
}
