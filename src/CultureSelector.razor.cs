/*
 * Renders a dropdown of the language codes of the supported cultures and switches the app to the
 * one the user picks. The selected value comes from the current UI culture. A change goes through
 * the Language setter, which maps the code to the closest supported culture with GetBest. If that
 * differs from the current UI culture, the setter starts SaveAsync without awaiting it. SaveAsync
 * decides whether the new culture goes into the route prefix, the query string or only the cookie,
 * and each path ends with a full page reload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Globalization;
using ELDELIA.Blazor.Components.Services;

namespace ELDELIA.Blazor.Components
{
    public class CultureSelector : ComponentBase
    {
        [Parameter] public bool ForceRouteCulture { get; set; }

        [Parameter] public bool ForceQueryStringCulture { get; set; }

        [Inject] private CultureService CultureService { get; set; } = default!;

        [Inject] private NavigationManager NavigationManager { get; set; } = default!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "class", "form-select");
            builder.AddAttribute(2, "value", BindConverter.FormatValue(Language));
            // The binder sends the chosen option's value to the Language setter, and
            // SetUpdatesAttributeName marks "value" as the attribute that onchange updates, so the
            // renderer keeps the DOM value in sync.
            builder.AddAttribute(3, "onchange", EventCallback.Factory.CreateBinder(this, value => Language = value, Language));
            builder.SetUpdatesAttributeName("value");
            foreach (var language in Languages)
            {
                builder.OpenElement(4, "option");
                builder.AddAttribute(5, "value", language);
                // Values are two-letter codes, for example "fr", which is shown as "FR" while the
                // option value stays lowercase.
                builder.AddContent(6, language!.ToUpper());
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        private string? Language
        {
            get => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            // An empty or whitespace value becomes null, which GetBest turns into the first
            // supported culture; GetCultureInfo throws for a name it does not know.
            set
            {
                // Get culture
                CultureInfo? culture = !string.IsNullOrWhiteSpace(value) ? CultureInfo.GetCultureInfo(value) : null;

                // Get best
                culture = CultureService.GetBest(culture);

                // Change culture
                if (CultureInfo.CurrentUICulture != culture)
                {
                    // Save
                    _ = SaveAsync(culture);
                }
            }
        }

        /// <summary>
        /// Distinct gives one option per language, so "fr-CH" and "fr-FR" together give a single
        /// "fr".
        /// </summary>
        private IEnumerable<string?> Languages => CultureService.SupportedCultures.Select(d => d.TwoLetterISOLanguageName).Distinct().ToList();

        private async Task SaveAsync(CultureInfo culture)
        {
            CultureInfo? routeCulture = await CultureService.GetRouteCultureAsync();
            CultureInfo? queryStringCulture = await CultureService.GetQueryStringCultureAsync();
            // Force route
            if (ForceRouteCulture || routeCulture is not null && routeCulture.TwoLetterISOLanguageName != culture.TwoLetterISOLanguageName)
            {
                await CultureService.SetCookieCultureAsync(culture, false);
                await CultureService.SetRouteCultureAsync(culture, true);
            }
            // Force query string
            else if (ForceQueryStringCulture || queryStringCulture is not null && queryStringCulture.TwoLetterISOLanguageName != culture.TwoLetterISOLanguageName)
            {
                await CultureService.SetCookieCultureAsync(culture, false);
                await CultureService.SetQueryStringCultureAsync(culture, true);
            }
            else
            {
                // With no forcing and no conflicting URL culture, only the cookie changes and the
                // current page is reloaded.
                await CultureService.SetCookieCultureAsync(culture, true);
            }
        }
    }
}
