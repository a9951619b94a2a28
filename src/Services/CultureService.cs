/*
 * Keeps the list of supported cultures and decides which one the app uses, while
 * CultureSelectorInterop does the reading and writing. InitAsync takes the first culture found in
 * the route, then the query string, then the cookie, then the browser. It maps that culture to a
 * supported one with GetBest, applies it and writes it to the cookie without a reload. GetBest
 * tries an exact name match that ignores case, then the first supported culture with the same
 * two-letter language, then the first supported culture.
 */
using System.Globalization;
using System.Data;
using ELDELIA.Blazor.Components.Interops;

namespace ELDELIA.Blazor.Components.Services
{
    public class CultureService
    {
        private readonly CultureSelectorInterop _CultureSelectorInterop;

        public CultureService(CultureSelectorInterop cultureSelectorInterop)
        {
            if (cultureSelectorInterop == null)
            {
                throw new ArgumentNullException(nameof(cultureSelectorInterop));
            }
            _CultureSelectorInterop = cultureSelectorInterop;
            // Default list when no settings are given; the first entry is the fallback that
            // GetBest uses.
            SupportedCultures = new List<CultureInfo>()
            {
                new CultureInfo("fr-CH"),
                new CultureInfo("de-CH"),                
            };
        }

        public CultureService(CultureSelectorInterop cultureSelectorInterop, List<CultureSettings>? supportedCultures) : this(cultureSelectorInterop)
        {
            if (supportedCultures != null && supportedCultures.Any())
            {
                // Replaces the defaults only for a non-empty list. Distinct runs on the raw names
                // and is case-sensitive, so duplicate names collapse, and an invalid name makes
                // the CultureInfo constructor throw.
                SupportedCultures = supportedCultures.Select(d => d.Name).Distinct().Select(d => new CultureInfo(d)).ToList();
            }
        }

        public List<CultureInfo> SupportedCultures { get; private set; }

        public async Task InitAsync()
        {
            // GET CULTURE
            var routeCulture = await GetRouteCultureAsync();
            var queryStringCulture = await GetQueryStringCultureAsync();
            var cookieCulture = await GetCookieCultureAsync();
            // All four sources are read every time; the order of the ?? chain alone sets their
            // priority.
            var browserCulture = await GetBrowserCultureAsync();
            // DEFINE CULTURE
            var culture = routeCulture ?? queryStringCulture ?? cookieCulture ?? browserCulture;
            // LOOKUP
            culture = GetBest(culture);
            // SET
            SetCurrentCulture(culture);
            // Writing the cookie keeps a choice that came from the URL or the browser for the next
            // load.
            await SetCookieCultureAsync(culture, false);
        }

        public async Task<CultureInfo?> GetBrowserCultureAsync()
        {
            return await _CultureSelectorInterop.GetBrowserCultureAsync();
        }

        public async Task<CultureInfo?> GetCookieCultureAsync()
        {
            return await _CultureSelectorInterop.GetCookieCultureAsync();
        }

        public async ValueTask SetCookieCultureAsync(CultureInfo culture, bool reload)
        {
            await _CultureSelectorInterop.SetCookieCultureAsync(culture, reload);
        }

        public async Task<CultureInfo?> GetRouteCultureAsync()
        {
            return await _CultureSelectorInterop.GetRouteCultureAsync();
        }

        public async ValueTask SetRouteCultureAsync(CultureInfo culture, bool reload)
        {
            await _CultureSelectorInterop.SetRouteCultureAsync(culture, reload);
        }

        public async Task<CultureInfo?> GetQueryStringCultureAsync()
        {
            return await _CultureSelectorInterop.GetQueryStringCultureAsync();
        }

        public async ValueTask SetQueryStringCultureAsync(CultureInfo culture, bool reload)
        {
            await _CultureSelectorInterop.SetQueryStringCultureAsync(culture, reload);
        }

        public bool IsSupported(CultureInfo? culture)
        {
            var result = false;
            // TEST
            if (culture != null)
            {
                result = SupportedCultures.Any(d => d.Name.Equals(culture.Name, StringComparison.InvariantCultureIgnoreCase));
            }
            return result;
        }

        public CultureInfo GetBest()
        {
            // Uses CurrentCulture, not CurrentUICulture, which the selector reads.
            return GetBest(CultureInfo.CurrentCulture);
        }

        public CultureInfo GetBest(CultureInfo? currentCulture)
        {
            var result = default(CultureInfo);
            // BEST LOOKUP
            if (currentCulture == null)
            {
                // Both constructors assign a non-empty list, so First finds an entry.
                result = SupportedCultures.First();
            }
            else if (IsSupported(currentCulture))
            {
                result = currentCulture;
            }
            else
            {
                // With the defaults, "de-DE" matches the language "de" and gives de-CH, while
                // "en-US" has no match and falls back to fr-CH.
                result = SupportedCultures.FirstOrDefault(d => d.TwoLetterISOLanguageName == currentCulture.TwoLetterISOLanguageName) ?? SupportedCultures.First();
            }

            return result;
        }

        public void SetCurrentCulture(CultureInfo culture)
        {
            _CultureSelectorInterop.SetCurrentCulture(culture);
        }
    }
}
