/*
 * Tests the place autocomplete and push subscription pages, each opened through PageAsync, which
 * grants browser permissions and adds an init script to a new context before navigation.
 * FakePushService swaps PushManager's subscribe and getSubscription for an in-page subscription
 * object. When notification permission is not granted, subscribe blocks until the test calls
 * window.allowNotifications, so the prompt can be held open. The back end's log, read with
 * app.WaitForLogAsync, confirms stored and removed subscriptions by their endpoint.
 */
namespace ExampleApp.Tests;

/// <summary>
/// PlaceAutocomplete on the stand-in maps script, and PushManager with the stand-in back end's key and subscriptions
/// </summary>
[Collection(nameof(ExampleAppFixture))]
public class PlacesPushTests(ExampleAppFixture app)
{
    // Headless chromium reaches no push service: only the browser's PushManager.subscribe/getSubscription are replaced
    private const string FakePushService = """
        let subscription = null;
        PushManager.prototype.getSubscription = async () => subscription;
        PushManager.prototype.subscribe = async options => {
            if (Notification.permission !== 'granted')
                await new Promise(allow => window.allowNotifications = allow);
            return subscription = {
                endpoint: 'https://push.example.test/' + crypto.randomUUID(),
                toJSON() { return { endpoint: this.endpoint, expirationTime: null, keys: { p256dh: 'p', auth: 'a' } }; },
                unsubscribe: async () => !(subscription = null),
            };
        };
        """;

    /// <summary>
    /// Permissions and scripts are applied in the context callback because it runs before
    /// NewPageAsync navigates; an init script added later would not run in the document already
    /// loaded.
    /// </summary>
    private Task<IPage> PageAsync(string path, string? initScript = null, params string[] permissions) =>
        app.NewPageAsync(path, async context =>
        {
            // An empty list skips the grant and leaves the browser default, which the
            // denied-position and prompt tests rely on.
            if (permissions.Length > 0)
                await context.GrantPermissionsAsync(permissions);
            if (initScript is not null)
                await context.AddInitScriptAsync(initScript);
        });

    [Fact]
    public async Task Places_PickingASuggestion_SetsTheValue()
    {
        var page = await PageAsync("places");
        // PressSequentiallyAsync types key by key, raising an input event for each character as a
        // user would.
        await page.Locator("#place").PressSequentiallyAsync("ly");
        await page.Locator(".pac-item", new() { HasText = "Lyon" }).ClickAsync();
        await page.ClickAsync("h1"); // the input's change on leaving it keeps the chosen place
        await Assertions.Expect(page.Locator("#place-value")).ToHaveTextAsync("Lyon, France");
        // The position is read as the page prints it, with a decimal comma and a space between
        // latitude and longitude.
        await Assertions.Expect(page.Locator("#place-position")).ToHaveTextAsync("45,764 4,8357");
    }

    [Fact]
    public async Task Places_MyPosition_FindsTheNearestCity()
    {
        var page = await PageAsync("places", null, "geolocation");
        // The point at 50.7, 3.1 is set so that Lille is the nearest city the page reports.
        await page.Context.SetGeolocationAsync(new() { Latitude = 50.7f, Longitude = 3.1f });
        await page.ClickAsync("button:has(.bi-geo)");
        await Assertions.Expect(page.Locator("#place-value")).ToHaveTextAsync("Lille, France");
        await Assertions.Expect(page.Locator("#place")).ToHaveValueAsync("Lille, France");
    }

    [Fact]
    public async Task Places_MyPosition_ShowsTheDeniedPermission()
    {
        var page = await PageAsync("places");
        // Without a geolocation grant the position request is refused, which must produce the
        // danger badge.
        await page.ClickAsync("button:has(.bi-geo)");
        await Assertions.Expect(page.Locator(".badge.text-bg-danger")).ToHaveTextAsync("L'accès à votre position a été refusé. Autorisez la géolocalisation dans les paramètres de votre navigateur.");
    }

    [Fact]
    public async Task Push_Granted_SubscribesThenUnsubscribes()
    {
        var page = await PageAsync("push", FakePushService, "notifications");
        await page.ClickAsync("#push-subscribe");
        await Assertions.Expect(page.Locator("#push-message")).ToHaveTextAsync("Notifications activées.");
        // The endpoint ends in a random UUID from the fake subscription, so it is taken from the
        // log's first group and reused to find the matching removal.
        var endpoint = (await app.WaitForLogAsync(@"Push subscription stored: (\S+)")).Groups[1].Value;

        await page.ClickAsync("#push-unsubscribe");
        await Assertions.Expect(page.Locator("#push-message")).ToHaveTextAsync("Notifications désactivées.");
        // Regex.Escape stops the dots in the endpoint from acting as wildcards in
        // WaitForLogAsync's pattern.
        await app.WaitForLogAsync("Push subscription removed: " + System.Text.RegularExpressions.Regex.Escape(endpoint));
    }

    [Fact]
    public async Task Push_Prompt_ShowsTheRequestUntilAnswered()
    {
        // Without the notifications grant, the fake subscribe waits on window.allowNotifications,
        // which keeps the request modal on screen.
        var page = await PageAsync("push", FakePushService);
        await page.ClickAsync("#push-subscribe");
        await Assertions.Expect(page.Locator(".modal.show")).ToContainTextAsync("Cliquez sur Autoriser dans la fenêtre de votre navigateur");
        // The user answers once the request has appeared: Bootstrap ignores a hide while the modal is still fading in
        await page.Locator(".modal.show").EvaluateAsync("m => Promise.all(m.getAnimations({ subtree: true }).map(a => a.finished))");
        // Calling the resolver that the fake subscribe left on window lets subscribe return; the
        // modal must then close and the activated message appear.
        await page.EvaluateAsync("allowNotifications()");
        await Assertions.Expect(page.Locator(".modal.show")).ToHaveCountAsync(0);
        await Assertions.Expect(page.Locator("#push-message")).ToHaveTextAsync("Notifications activées.");
    }

    [Fact]
    public async Task Push_Denied_ShowsTheMessage()
    {
        var page = await PageAsync("push");
        // Playwright's context API can grant permissions but has no deny call, so a DevTools
        // Protocol session reads the page's browser context id and sets notifications to denied
        // for that context.
        var cdp = await page.Context.NewCDPSessionAsync(page);
        var context = (await cdp.SendAsync("Target.getTargetInfo"))!.Value.GetProperty("targetInfo").GetProperty("browserContextId").GetString();
        await cdp.SendAsync("Browser.setPermission", new() { ["permission"] = new { name = "notifications" }, ["setting"] = "denied", ["browserContextId"] = context });
        await page.ClickAsync("#push-subscribe");
        await Assertions.Expect(page.Locator(".modal.show")).ToContainTextAsync("Les notifications sont bloquées pour ce site.");
    }

    [Fact]
    public async Task Push_Unsupported_ShowsTheMessage()
    {
        // Deleting window.PushManager before any page script runs makes the browser appear to lack
        // push support.
        var page = await PageAsync("push", "delete window.PushManager;");
        await page.ClickAsync("#push-subscribe");
        await Assertions.Expect(page.Locator(".modal.show")).ToContainTextAsync("Votre navigateur ne prend pas en charge les notifications push.");
    }
}
