// Stand-in for the server that the library's users run. It serves the example app and, in memory, the Identity/*
// endpoints, a plain OpenID Connect provider and the attachments, on 127.0.0.1 at the port of the setting "Port"
// (appsettings.json, or --Port=N on the command line).
using System.Collections.Concurrent;
using ELDELIA.Blazor.Components.Models;
using ExampleBackend;
using Microsoft.AspNetCore.Authentication.Cookies;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
var address = $"http://127.0.0.1:{builder.Configuration.GetValue("Port", 5080)}";
builder.WebHost.UseUrls(address);

builder.Services.AddSingleton<Users>();
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme)
    .AddCookie(options =>
    {
        options.Events.OnRedirectToLogin = context =>
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            return Task.CompletedTask;
        };
    });
builder.Services.AddAuthorization();

var app = builder.Build();

// A user to sign in with: its name and password come from the settings
var seed = app.Configuration.GetSection("SeedUser");
app.Services.GetRequiredService<Users>().Add(seed["Username"]!, seed["Email"]!, seed["Password"]!);

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();

app.MapIdentityEndpoints();
app.MapOidcEndpoints();
app.MapPlacesEndpoints();
app.MapPushEndpoints();
app.MapModerationEndpoints();

// Attachments: stored in memory by Upload, served by Preview (inline) and Download (as a file)
var attachments = new ConcurrentDictionary<long, (string Name, string ContentType, byte[] Data)>();
long lastAttachmentId = 0;
app.MapPost("/Attachment/Upload", async (HttpRequest request) =>
{
    var saved = new List<AttachmentModel>();
    foreach (var file in (await request.ReadFormAsync()).Files)
    {
        using var ms = new MemoryStream();
        await file.CopyToAsync(ms);
        var id = Interlocked.Increment(ref lastAttachmentId);
        attachments[id] = (file.FileName, file.ContentType, ms.ToArray());
        saved.Add(new AttachmentModel { AttachmentId = id, Type = file.ContentType, Size = ms.Length, Metadata = System.Text.Json.JsonSerializer.Serialize(new { Name = file.FileName }) });
    }
    return saved;
}).DisableAntiforgery();
app.MapGet("/Attachment/Preview/{id:long}", (long id) =>
    attachments.TryGetValue(id, out var a) ? Results.File(a.Data, a.ContentType) : Results.NotFound());
app.MapGet("/Attachment/Download/{id:long}", (long id) =>
    attachments.TryGetValue(id, out var a) ? Results.File(a.Data, a.ContentType, a.Name) : Results.NotFound());
app.MapChatEndpoints(attachments, () => Interlocked.Increment(ref lastAttachmentId));

app.MapFallbackToFile("index.html");

app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine($"Example app: open {address}/"));
app.Run();
