/*
 * Reads and writes the active culture in four places: the browser language through
 * LanguagesInterop, the first path segment of the current URL, a query-string parameter named
 * "culture" by default, and a cookie through functions of the JS module the base class loads.
 * Getters return null when the source is absent or its value fails the CultureInfo constructor.
 * Each setter first applies the culture to the current and default thread cultures. It then builds
 * the new location and, when reload is true, calls NavigateTo with forceLoad so the page loads
 * again under the new culture.
 */
using System.Web;
using System.Globalization;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using ELDELIA.Blazor.JSInterop.Languages;

namespace ELDELIA.Blazor.Components.Interops
{
        public class CultureSelectorInterop : BaseInterop
    {
        private readonly LanguagesInterop _LanguagesInterop;
        private readonly NavigationManager _NavigationManager;

        public CultureSelectorInterop(IJSRuntime jsRuntime, LanguagesInterop languagesInterop, NavigationManager navigationManager) : base(jsRuntime, "cultureSelectorInterop.js")
        {
            _LanguagesInterop = languagesInterop;
            _NavigationManager = navigationManager;
        }

        public async Task<CultureInfo?> GetBrowserCultureAsync()
        {
            return await _LanguagesInterop.GetLanguageAsync();
        }

        public async Task<CultureInfo?> GetRouteCultureAsync()
        {
            // CULTURE
            var result = default(CultureInfo);
            // GET SEGMENTS
            var segments = _NavigationManager.Uri.Replace(_NavigationManager.BaseUri, string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            // CHECK LAST PART
            if (segments.Count >= 1)
            {
                // Only the first segment is tested, and only when it has 2 characters or has 5
                // with a dash, as in "fr-CH"; if the constructor throws, the empty catch leaves
                // the result null.
                if (segments[0].Length == 2 || (segments[0].Length == 5 && segments[0].Contains('-')))
                {
                    try
                    {
                        result = new CultureInfo(segments[0]);
                    }
                    catch { }
                }
            }
            // DONE
            return await Task.FromResult(result);
        }

        /// <summary>
        /// Returns the new absolute address whether or not it navigates.
        /// </summary>
        public async Task<string> SetRouteCultureAsync(CultureInfo culture, bool reload)
        {
            // ARGS
            if (culture is null)
            {
                throw new ArgumentNullException(nameof(culture));
            }
            // RESULT
            var result = string.Empty;
            // SET CULTURE
            SetCurrentCulture(culture);
            // FORMAT WITH CULTURE
            result = _NavigationManager.Uri.Replace(_NavigationManager.BaseUri, string.Empty);
            var segments = result.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            // CHECK LAST PART
            if (segments.Count >= 1)
            {
                if (segments[0].Length == 2 || (segments[0].Length == 5 && segments[0].Contains('-')))
                {
                    var item = segments[0];
                    // Strips the old culture segment, so "fr/products" becomes "/products"; a path
                    // with no such segment stays as it is.
                    result = result.Remove(0, item.Length);
                }
            }
            // FORMAT WITH CULTURE
            result = culture.TwoLetterISOLanguageName + "/" + result.TrimStart('/');
            // LAST
            result = _NavigationManager.BaseUri.TrimEnd('/') + "/" + result.TrimStart('/');
            // RELOAD
            if (reload)
            {
                _NavigationManager.NavigateTo(result, true);
            }
            // DONE
            return await Task.FromResult(result);
        }

        public async Task<CultureInfo?> GetQueryStringCultureAsync(string key = "culture")
        {
            // CULTURE
            var result = default(CultureInfo);
            // GET SEGMENTS
            var uri = _NavigationManager.ToAbsoluteUri(_NavigationManager.Uri);
            // QUERY
            var query = HttpUtility.ParseQueryString(uri.Query);
            var segment = query[key];
            if (!string.IsNullOrWhiteSpace(segment))
            {
                try
                {
                    result = new CultureInfo(segment);
                }
                catch { }
            }
            // DONE
            return await Task.FromResult(result);
        }

        public async Task<string> SetQueryStringCultureAsync(CultureInfo culture, bool reload, string key = "culture")
        {
            // ARGS
            if (culture is null)
            {
                throw new ArgumentNullException(nameof(culture));
            }
            // SET CULTURE
            SetCurrentCulture(culture);
            // BUILDER
            var builder = new UriBuilder(_NavigationManager.ToAbsoluteUri(_NavigationManager.Uri));
            // QUERY
            var query = HttpUtility.ParseQueryString(builder.Query);
            // Set replaces any existing value for the key instead of adding a second one and keeps
            // the other parameters; the two-letter code is stored.
            query.Set(key, culture.TwoLetterISOLanguageName);
            // BUILD
            builder.Query = query.ToString();
            // RESULT
            var result = builder.Uri.ToString();
            // RELOAD
            if (reload)
            {
                _NavigationManager.NavigateTo(result, true);
            }
            // DONE
            return await Task.FromResult(result);
        }

        public async Task<CultureInfo?> GetCookieCultureAsync()
        {
            // CULTURE
            var result = default(CultureInfo);
            // COOKIE
            var segment = await (await ModuleTask.Value).InvokeAsync<string>("getCookieCulture");
            if (!string.IsNullOrWhiteSpace(segment))
            {
                try
                {
                    result = new CultureInfo(segment);
                }
                catch { }
            }
            // DONE
            return result;
        }

        public async ValueTask SetCookieCultureAsync(CultureInfo culture, bool reload)
        {
            // ARGS
            if (culture is null)
            {
                throw new ArgumentNullException(nameof(culture));
            }
            // SET CULTURE
            SetCurrentCulture(culture);
            // COOKIE
            await (await ModuleTask.Value).InvokeVoidAsync("setCookieCulture", culture.Name);
            // RELOAD
            if (reload)
            {
                // Reloads the same address so the page starts again with the new cookie.
                _NavigationManager.NavigateTo(_NavigationManager.Uri, true);
            }
        }

        /// <summary>
        /// Sets the current and the default thread values, so threads that have not set their own
        /// culture also use this one.
        /// </summary>
        public void SetCurrentCulture(CultureInfo culture)
        {
            // SET CULTURE
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
