/*
 * Adapts the shared JS interop base class so that each interop in this library loads its script
 * from this assembly's static content folder, unless a path is given.
 */
using ELDELIA.Blazor.JSInterop;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class BaseInterop : ELDELIA.Blazor.JSInterop.BaseInterop
{
    /// <summary>
    /// typeof(BaseInterop) names this class, so the path follows this library's assembly name, not
    /// a derived type's, giving "./_content/{assembly name}".
    /// </summary>
    public BaseInterop(IJSRuntime jsRuntime, string jsFileName)
        : this(jsRuntime, $"./_content/{typeof(BaseInterop).Assembly.GetName().Name}", jsFileName)
    { }

    public BaseInterop(IJSRuntime jsRuntime, string path, string jsFileName)
        : base(jsRuntime, path, jsFileName)
    { }
}
