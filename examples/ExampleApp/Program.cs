/*
 * Configures and starts a Blazor WebAssembly client. It mounts App and HeadOutlet, registers HTTP
 * clients, local storage, the component services and every JS interop as scoped services, and sets
 * up OpenID Connect sign-in. Services reach each other through the container, so CultureService
 * needs CultureSelectorInterop registered. CultureService.InitAsync is awaited before RunAsync
 * starts rendering.
 */
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Blazor.JSInterop.Geolocation;
using ELDELIA.Blazor.JSInterop.Languages;
using ELDELIA.Blazor.JSInterop.PushManager;
using ELDELIA.Blazor.JSInterop.Scroll;
using Blazored.LocalStorage;
using ExampleApp;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");

builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddHttpClient();
builder.Services.AddBlazoredLocalStorage();

// The library's services
builder.Services.AddScoped<HelperService>();
builder.Services.AddScoped<IdentityService>();
builder.Services.AddScoped<InputFileService>();
// Each child value of the Cultures section becomes one CultureSettings, so an array holding
// "fr-FR" and "en-US" gives two entries with those names. The lambda runs when CultureService is
// first resolved, not at registration.
builder.Services.AddScoped(sp => new CultureService(sp.GetRequiredService<CultureSelectorInterop>(),
    builder.Configuration.GetSection("Cultures").GetChildren().Select(d => new CultureSettings { Name = d.Value! }).ToList()));

// The library's interops, and those of ELDELIA.Blazor.JSInterop
builder.Services.AddScoped<AudioInterop>();
builder.Services.AddScoped<CarouselInterop>();
builder.Services.AddScoped<ConversationInterop>();
builder.Services.AddScoped<CultureSelectorInterop>();
builder.Services.AddScoped<DeviceInterop>();
builder.Services.AddScoped<EmojiPickerInterop>();
builder.Services.AddScoped<HistoryInterop>();
builder.Services.AddScoped<InfiniteScrollingInterop>();
builder.Services.AddScoped<ModalInterop>();
builder.Services.AddScoped<OffcanvasInterop>();
builder.Services.AddScoped<PhotoswipeInterop>();
builder.Services.AddScoped<PlaceAutocompleteInterop>();
builder.Services.AddScoped<ScrollTopBtnInterop>();
builder.Services.AddScoped<ToastInterop>();
builder.Services.AddScoped<ScrollInterop>();
builder.Services.AddScoped<LanguagesInterop>();
builder.Services.AddScoped<GeolocationInterop>();
builder.Services.AddScoped<PushManagerInterop>();

// Sign-in through the back end's OpenID Connect provider; the user's claims are kept for offline use
builder.Services.AddOidcAuthentication(options =>
{
    builder.Configuration.Bind("Oidc", options.ProviderOptions);
    // Falls back to the app's own base address only when the Oidc section sets no Authority.
    // TrimEnd turns a base address ending in '/' into the same address without that slash.
    options.ProviderOptions.Authority ??= builder.HostEnvironment.BaseAddress.TrimEnd('/');
}).AddAccountClaimsPrincipalFactory<OfflineAccountClaimsPrincipalFactoryService>();
// Registers the factory under its own type as well, so it can be injected directly besides serving
// as the claims principal factory.
builder.Services.AddScoped<OfflineAccountClaimsPrincipalFactoryService>();

// The culture (route, query string, cookie or browser) is set before the app runs
var host = builder.Build();
await host.Services.GetRequiredService<CultureService>().InitAsync();
await host.RunAsync();
