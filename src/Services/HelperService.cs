/*
 * Offers small shared helpers: detecting WebAssembly hosting, reading a query-string value from
 * the current URL, and a static generator of unique id strings that needs no instance.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Web;

namespace ELDELIA.Blazor.Components.Services
{
    public class HelperService
    {
        private readonly NavigationManager _NavigationManager;
        private readonly IJSRuntime _JSRuntime;

        public HelperService(NavigationManager navigationManager,
            IJSRuntime jsRuntime)
        {
            _NavigationManager = navigationManager;
            _JSRuntime = jsRuntime;
        }

        public bool IsWebAssembly
        {
            get
            {
                // Only the WebAssembly host provides an in-process JS runtime.
                return _JSRuntime is IJSInProcessRuntime;
            }
        }

        public string GetQueryParam(string key, string defaultValue)
        {
            // A missing key returns defaultValue, and a null defaultValue turns into an empty
            // string, so the result is never null.
            return HttpUtility.ParseQueryString(_NavigationManager.ToAbsoluteUri(_NavigationManager.Uri).Query)[key] ?? defaultValue ?? string.Empty;
        }

        public static string GenerateUid()
        {
            // A Guid's 16 bytes encode to 24 base64 characters ending in "==". Removing "=", "+"
            // and "/" leaves at most 22 characters. The "u" prefix makes the id start with a
            // letter.
            return "u" + Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("=", string.Empty).Replace("+", string.Empty).Replace("/", string.Empty);
        }
    }
}
