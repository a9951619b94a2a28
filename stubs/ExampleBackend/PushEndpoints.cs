// Stand-in for the push side of the server that the library's users run. It holds the key pair that identifies it to the
// push services (an ECDSA P-256 key pair made at start-up; its public key, the uncompressed point in base64url, is the
// PushManager's PushServerKey) and stores, in memory, the subscriptions that the example posts. It sends no pushes:
// no push service is reachable here.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using ELDELIA.Blazor.JSInterop.PushManager;
using Microsoft.AspNetCore.WebUtilities;

namespace ExampleBackend;

public static class PushEndpoints
{
    private static readonly ECDsa _Key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
    private static readonly ConcurrentDictionary<string, PushSubscription> _Subscriptions = new();

    public static void MapPushEndpoints(this WebApplication app)
    {
        var point = _Key.ExportParameters(false).Q;
        var publicKey = WebEncoders.Base64UrlEncode([0x04, .. point.X!, .. point.Y!]);
        var push = app.MapGroup("/Push");

        push.MapGet("/PublicKey", () => publicKey);

        push.MapPost("/Subscribe", (PushSubscription subscription, ILogger<Program> logger) =>
        {
            _Subscriptions[subscription.Endpoint] = subscription;
            logger.LogInformation("Push subscription stored: {Endpoint}", subscription.Endpoint);
        });

        push.MapPost("/Unsubscribe", (PushSubscription subscription, ILogger<Program> logger) =>
        {
            if (!_Subscriptions.TryRemove(subscription.Endpoint, out _))
                return Results.NotFound();
            logger.LogInformation("Push subscription removed: {Endpoint}", subscription.Endpoint);
            return Results.Ok();
        });
    }
}
