/*
 * Shared bUnit base class for the component tests, plus the in-memory HTTP handler they talk to.
 * The AppTest constructor fixes the culture to fr-FR, puts JS interop in loose mode, and registers
 * the app's services. It also registers a scoped HttpClient whose handler is FakeServer, so
 * requests sent through an HttpClient resolved from the services land there. Tests register
 * answers with Answer before acting, then read what was sent with Sent or Received. Messages and
 * FieldMessage read validation text from the rendered markup.
 */
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using Blazored.LocalStorage;
using ELDELIA.Blazor.Components.Interops;
using ELDELIA.Blazor.Components.Services;
using ELDELIA.Blazor.JSInterop.Geolocation;
using ELDELIA.Blazor.JSInterop.Languages;
using ELDELIA.Blazor.JSInterop.PushManager;
using ELDELIA.Blazor.JSInterop.Scroll;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace ELDELIA.Blazor.Components.Tests;

public abstract class AppTest : BunitContext, IAsyncLifetime
{
    protected AppTest()
    {
        // Sets both the thread defaults and the current thread to fr-FR, so code resumed on other
        // threads uses the same culture. The French texts the tests expect depend on this.
        var fr = new CultureInfo("fr-FR");
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = fr;
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = fr;
        // In loose mode, JS calls that no test set up return default values instead of throwing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // The factory reads Server only when an HttpClient is resolved, so each scope's client
        // forwards to this test's FakeServer.
        Services.AddScoped(_ => new HttpClient(Server));
        Services.AddHttpClient();
        Services.AddScoped<HelperService>();
        Services.AddScoped<IdentityService>();
        Services.AddScoped<InputFileService>();
        Services.AddScoped<ScrollInterop>();
        Services.AddScoped<LanguagesInterop>();
        Services.AddScoped<GeolocationInterop>();
        Services.AddScoped<PushManagerInterop>();
        // Registers by reflection every BaseInterop subclass in the namespace of ModalInterop, so
        // new interops in that namespace are picked up without listing them.
        foreach (var type in typeof(ModalInterop).Assembly.GetTypes()
                     .Where(t => t.Namespace == typeof(ModalInterop).Namespace && t.IsSubclassOf(typeof(Interops.BaseInterop))))
            Services.AddScoped(type);
        Services.AddBlazoredLocalStorage();
    }

    protected FakeServer Server { get; } = new();

    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;

    /// <summary>
    /// xUnit calls this after each test. It disposes the bUnit context, and with it the rendered
    /// components and services.
    /// </summary>
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected IdentityService Identity => Services.GetRequiredService<IdentityService>();

    protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

    /// <summary>
    /// Returns every validation message in document order, from both field and form-level errors.
    /// </summary>
    protected static string[] Messages<T>(IRenderedComponent<T> cut) where T : IComponent
        => cut.FindAll(".validation-message").Select(e => e.TextContent).ToArray();

    /// <summary>
    /// Expects the message to sit in the same parent element as the input with this id. Returns
    /// null when there is none, and Find throws when the id is absent.
    /// </summary>
    protected static string? FieldMessage<T>(IRenderedComponent<T> cut, string id) where T : IComponent
        => cut.Find($"#{id}").ParentElement!.QuerySelector(".validation-message")?.TextContent;
}

public sealed class FakeServer : HttpMessageHandler
{
    /// <summary>
    /// Keyed by "METHOD path?query". Answering the same key again replaces the earlier answer.
    /// </summary>
    private readonly Dictionary<string, (HttpStatusCode Status, string Body)> _answers = [];
    /// <summary>
    /// Records every request in arrival order, including requests that had no answer.
    /// </summary>
    private readonly List<(string Request, string? Body)> _received = [];

    /// <summary>
    /// A string is stored as the body exactly as given. Any other object is serialized with the web
    /// JSON options, so Succeeded becomes "succeeded".
    /// </summary>
    public void Answer(string request, object body, HttpStatusCode status = HttpStatusCode.OK)
        => _answers[request] = (status, body as string ?? JsonSerializer.Serialize(body, JsonSerializerOptions.Web));

    public IEnumerable<string> Received => _received.Select(r => r.Request);

    public JsonElement Sent(string request)
    {
        var body = Assert.Single(_received, r => r.Request == request).Body;
        // A request without content gives a default JsonElement, whose ValueKind is Undefined.
        return body is null ? default : JsonDocument.Parse(body).RootElement;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // For example, "GET /Identity/GeneratePhoneNumberToken?phoneNumber=%2B33612345678". The
        // key keeps the query in its encoded form, so answers must be registered encoded too.
        var key = $"{request.Method} {request.RequestUri!.PathAndQuery}";
        // The request is recorded before the lookup, so Received and Sent also see requests that
        // get a 404.
        _received.Add((key, request.Content is null ? null : await request.Content.ReadAsStringAsync(cancellationToken)));
        if (!_answers.TryGetValue(key, out var answer))
            return new HttpResponseMessage(HttpStatusCode.NotFound);
        // The content type is chosen by the body's first character only. "{...}" and "[...]" are
        // served as JSON, while "" or "<html>" are served as text/plain.
        var json = answer.Body.StartsWith('{') || answer.Body.StartsWith('[');
        return new HttpResponseMessage(answer.Status)
        {
            Content = new StringContent(answer.Body, Encoding.UTF8, json ? "application/json" : "text/plain")
        };
    }
}
