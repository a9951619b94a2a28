/*
 * Exercises the widgets page: toast, carousel, scroll-to-top button, audio, mobile detection and
 * culture selection. Each widget is driven through buttons that call the component and write its
 * result into a text element that the test reads. Most tests open the page with app.NewPageAsync,
 * while the mobile test builds and closes its own context to set a user agent. ReloadedAsync lets
 * the culture test wait out the full reload that each culture change triggers.
 */
namespace ExampleApp.Tests;

[Collection(nameof(ExampleAppFixture))]
public class WidgetTests(ExampleAppFixture app)
{
    /// <summary>
    /// Waits for the page to unload the app, then for the next load
    /// </summary>
    private static async Task ReloadedAsync(IPage page)
    {
        // Waiting for the heading to detach first proves the old document is gone; without it, the
        // next wait could match the heading of the page before the reload.
        await page.Locator("h1").WaitForAsync(new() { State = WaitForSelectorState.Detached });
        await page.Locator("h1").WaitForAsync();
    }

    [Fact]
    public async Task Toast_ShowsHidesAndTellsWhetherItIsShown()
    {
        var page = await app.NewPageAsync("widgets");
        await page.ClickAsync("#toast-show");
        await Assertions.Expect(page.Locator(".toast")).ToBeVisibleAsync();
        // The shown state is read only on demand through #toast-check, so each check needs its own
        // click.
        await page.ClickAsync("#toast-check");
        await Assertions.Expect(page.Locator("#toast-shown")).ToHaveTextAsync("oui");

        await page.ClickAsync("#toast-hide");
        await Assertions.Expect(page.Locator(".toast")).ToBeHiddenAsync();
        await page.ClickAsync("#toast-check");
        await Assertions.Expect(page.Locator("#toast-shown")).ToHaveTextAsync("non");
    }

    [Fact]
    public async Task Carousel_GoesToASlideAndReportsIt()
    {
        var page = await app.NewPageAsync("widgets");
        await page.ClickAsync("#carousel-to-last");
        // Index 2 is the third slide; the whole class string must match, so active is the only
        // class added.
        await Assertions.Expect(page.Locator(".carousel-item").Nth(2)).ToHaveClassAsync("carousel-item active");
        await page.ClickAsync("#carousel-check");
        await Assertions.Expect(page.Locator("#carousel-index")).ToHaveTextAsync("2");
        await Assertions.Expect(page.Locator(".carousel-indicators button").Nth(2)).ToHaveAttributeAsync("aria-current", "true");
    }

    [Fact]
    public async Task ScrollTopBtn_AppearsPastVisibleAtYAndScrollsToTheTop()
    {
        var page = await app.NewPageAsync("widgets");
        await Assertions.Expect(page.Locator("#scroll-top")).ToBeHiddenAsync();
        // 400 px down must pass the button's VisibleAtY threshold, after it was hidden at the top.
        await page.EvaluateAsync("window.scrollTo(0, 400)");
        await page.ClickAsync("#scroll-top");
        await Assertions.Expect(page.Locator("#scroll-top-clicks")).ToHaveTextAsync("1");
        // The scroll is awaited in the page itself before checking that the button hides again at
        // the top.
        await page.WaitForFunctionAsync("window.scrollY === 0");
        await Assertions.Expect(page.Locator("#scroll-top")).ToBeHiddenAsync();
    }

    [Fact]
    public async Task AudioInterop_PlaysTheExamplesSound()
    {
        var page = await app.NewPageAsync("widgets");
        await page.ClickAsync("#audio-play");
        await Assertions.Expect(page.Locator("#audio-state")).ToHaveTextAsync("joué");
    }

    [Fact]
    public async Task DeviceInterop_TellsAMobileBrowser()
    {
        // The user agent is a context option, so a separate context is built; it lacks the fr-FR
        // locale and timeouts that NewPageAsync sets.
        var context = await app.Browser.NewContextAsync(new() { BaseURL = app.BaseUrl, UserAgent = "Mozilla/5.0 (Linux; Android 14) Mobile Safari/537.36" });
        var page = await context.NewPageAsync();
        await page.GotoAsync("widgets");
        await page.Locator("h1").WaitForAsync();
        await Assertions.Expect(page.Locator("#device-mobile")).ToHaveTextAsync("oui");
        // The context is closed here because the fixture did not create it.
        await context.CloseAsync();
    }

    [Fact]
    public async Task CultureSelector_SetsTheCookieOrTheQueryStringThatTheNextLoadUses()
    {
        var page = await app.NewPageAsync("widgets");
        // 1 March 2024 prints day first in fr-FR and month first in en-US, which lets the date
        // tell the cultures apart.
        await Assertions.Expect(page.Locator("#culture-date")).ToHaveTextAsync("01/03/2024");
        await page.SelectOptionAsync("#culture-cookie select", "en");
        await ReloadedAsync(page);
        await Assertions.Expect(page.Locator("#culture-date")).ToHaveTextAsync("3/1/2024");
        await Assertions.Expect(page.Locator("#culture-number")).ToHaveTextAsync("1,234.50");
        // The cookie value is URL-encoded, so it is unescaped before being compared with the
        // c=...|uic=... format that ASP.NET Core's cookie culture provider reads.
        Assert.Contains(await page.Context.CookiesAsync(), c => c.Name == ".AspNetCore.Culture" && Uri.UnescapeDataString(c.Value) == "c=en-US|uic=en-US");

        // The query-string selector reloads with culture=fr in the URL, and the page must then
        // show fr-FR even though the en-US cookie is still set.
        await page.SelectOptionAsync("#culture-query select", "fr");
        await ReloadedAsync(page);
        Assert.Equal(app.BaseUrl + "widgets?culture=fr", page.Url);
        await Assertions.Expect(page.Locator("#culture-name")).ToHaveTextAsync("fr-FR");
        await Assertions.Expect(page.Locator("#culture-date")).ToHaveTextAsync("01/03/2024");
    }
}
