// Stand-in for the maker's ELDELIA.Blazor.JSInterop package, which no registry serves: only the members the library calls.
using ELDELIA.Blazor.JSInterop.Permission;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.JSInterop.PushManager;

/// <summary>
/// The browser's PushManager, through the service worker registration of the page
/// </summary>
public class PushManagerInterop(IJSRuntime jsRuntime) : BaseInterop(jsRuntime, "./_content/ELDELIA.Blazor.JSInterop", "pushManagerInterop.js")
{
    public async ValueTask<bool> IsSupportedAsync()
    {
        return await (await ModuleTask.Value).InvokeAsync<bool>("isSupported");
    }

    public async ValueTask<PermissionState> PermissionStateAsync()
    {
        var state = await (await ModuleTask.Value).InvokeAsync<string>("permissionState");
        return Enum.Parse<PermissionState>(state, ignoreCase: true);
    }

    public async ValueTask<PushSubscription?> GetSubscriptionAsync()
    {
        return await (await ModuleTask.Value).InvokeAsync<PushSubscription?>("getSubscription");
    }

    /// <param name="applicationServerKey">The server's public key, base64url encoded</param>
    public async ValueTask<PushSubscription?> SubscribeAsync(string applicationServerKey)
    {
        return await (await ModuleTask.Value).InvokeAsync<PushSubscription?>("subscribe", applicationServerKey);
    }

    public async ValueTask UnsubscribeAsync()
    {
        await (await ModuleTask.Value).InvokeVoidAsync("unsubscribe");
    }
}

/// <summary>
/// A push subscription as the browser's PushSubscription.toJSON() gives it
/// </summary>
public class PushSubscription
{
    public string Endpoint { get; set; } = string.Empty;
    public long? ExpirationTime { get; set; }
    public Dictionary<string, string> Keys { get; set; } = [];
}
