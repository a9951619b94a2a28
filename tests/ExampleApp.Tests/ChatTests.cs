/*
 * Exercises the chat page of the example app in a browser: the conversation view, the two infinite
 * lists, the compose box with picture attachments, and the emoji picker. Each test opens a fresh
 * chat page and waits for the first conversation item, since content loads after navigation. Where
 * items only appear after scrolling, ScrollUntilAsync scrolls and checks inside one polled browser
 * function, so loading more and testing for the item share one retry loop.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace ExampleApp.Tests;

/// <summary>
/// The chat page: Conversation, InfiniteScrolling, TextCompose with TextArea, and EmojiPicker
/// </summary>
[Collection(nameof(ExampleAppFixture))]
public class ChatTests(ExampleAppFixture app)
{
    /// <summary>
    /// Scrolls the element to its top (or end) at each poll until one of its items has the text
    /// </summary>
    private static Task ScrollUntilAsync(IPage page, string selector, bool toTop, string items, string text) =>
        page.WaitForFunctionAsync("([s, top, i, t]) => { const e = document.querySelector(s); e.scrollTop = top ? 0 : e.scrollHeight; return [...e.querySelectorAll(i)].some(x => x.textContent === t); }",
            new object[] { selector, toTop, items, text }, new() { PollingInterval = 200 });

    /// <summary>
    /// The chat page, once its conversation shows
    /// </summary>
    private async Task<IPage> OpenChatAsync()
    {
        var page = await app.NewPageAsync("chat");
        // The later locators then run against a conversation that has rendered.
        await page.WaitForSelectorAsync(".conversation .item");
        return page;
    }

    [Fact]
    public async Task Conversation_ScrollsToTheFirstUnread_LoadsOlderAtTheTop_AndGroupsByDayAndSender()
    {
        var page = await OpenChatAsync();
        var conversation = page.Locator(".conversation");
        // On open the view sits at the first unread message. Message 24 is visible and Message 30,
        // further down, is not.
        await Assertions.Expect(conversation.Locator(".first-msg-not-read")).ToBeInViewportAsync();
        await Assertions.Expect(conversation.GetByText("Message 24", new() { Exact = true })).ToBeInViewportAsync();
        await Assertions.Expect(conversation.GetByText("Message 30", new() { Exact = true })).Not.ToBeInViewportAsync();

        // Scrolling to the top until Message 1 shows forces every older page to load.
        await ScrollUntilAsync(page, ".conversation", true, "pre", "Message 1");
        var fr = new CultureInfo("fr-FR");
        // The first five day separators are expected to read the five previous days in French long
        // format, oldest first, hence Reverse. For example d = 5 yields the top separator.
        var days = Enumerable.Range(1, 5).Select(d => DateTime.UtcNow.Date.AddDays(-d).ToString("D", fr)).Reverse();
        Assert.Equal(days, (await conversation.Locator(".day-date").AllInnerTextsAsync()).Take(5));
        // bob's name in its colour of the palette, none over alice's (the user's) messages
        await Assertions.Expect(conversation.Locator(".from").First).ToHaveAttributeAsync("style", "color:#c0873f;");
        await Assertions.Expect(conversation.Locator(".item-me .from")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task Conversation_ShowsPicturesThroughPreview_AndOpensThemInPhotoSwipe()
    {
        var page = await OpenChatAsync();
        // Message 26, sent by the user, carries two pictures. The second one's inline style holds
        // its preview URL.
        var pictures = page.Locator(".conversation .item-me").Filter(new() { HasText = "Message 26" }).Locator("a.ps-img");
        await Assertions.Expect(pictures).ToHaveCountAsync(2);
        // The preview path is taken from the url('...') inside the inline background style.
        var thumb = Regex.Match(await pictures.Nth(1).GetAttributeAsync("style") ?? "", @"url\('(/Attachment/Preview/\d+)'\)").Groups[1].Value;
        // The preview is served as SVG, while the link points to the download path of the same id.
        Assert.Equal("image/svg+xml", (await page.APIRequest.GetAsync(thumb)).Headers["content-type"]);
        await Assertions.Expect(pictures.Nth(1)).ToHaveAttributeAsync("href", thumb.Replace("Preview", "Download"));

        await pictures.Nth(1).ClickAsync();
        // Clicking opens the viewer on the full download image, matched on the end of its src.
        await Assertions.Expect(page.Locator($".pswp img[src$='{thumb.Replace("Preview", "Download")}']")).ToBeInViewportAsync();
    }

    [Fact]
    public async Task InfiniteScrolling_LoadsInEachDirection_UntilTheSourceIsEmpty()
    {
        var page = await OpenChatAsync();
        foreach (var (list, toTop) in new[] { ("#infinite-down", false), ("#infinite-up", true) })
        {
            // The down list is scrolled to its end until 30 shows, and the up list to its top
            // until 1 shows, which are the last items loaded in each direction.
            await ScrollUntilAsync(page, list, toTop, ".number", toTop ? "1" : "30");
            // Both lists end as 1 to 30 in ascending order with no extra items, so the up list
            // inserts the older items above.
            Assert.Equal(Enumerable.Range(1, 30).Select(n => n.ToString()), await page.Locator(list + " .number").AllInnerTextsAsync());
        }
    }

    [Fact]
    public async Task TextCompose_SendsWithEnter_NotWhenEmpty_AndTheMessageAppears()
    {
        var page = await OpenChatAsync();
        var text = "Bonjour " + Guid.NewGuid().ToString("N")[..6];
        var textarea = page.Locator(".text-compose textarea");
        // Enter on the empty box sends nothing. The check on the second-to-last item below shows
        // no blank message was added.
        await textarea.PressAsync("Enter");
        await textarea.FillAsync(text);
        await textarea.PressAsync("Enter");

        var last = page.Locator(".conversation .item").Last;
        await Assertions.Expect(last.Locator("pre")).ToHaveTextAsync(text);
        await Assertions.Expect(last).ToBeInViewportAsync();
        await Assertions.Expect(textarea).ToHaveValueAsync("");
        await Assertions.Expect(page.Locator(".conversation .item pre").Nth(-2)).Not.ToHaveTextAsync("");
    }

    [Fact]
    public async Task TextCompose_UploadsTheAttachedPictures_ShownInTheSentMessage()
    {
        var page = await OpenChatAsync();
        // A 40 by 30 canvas with its left half filled is drawn in the browser, and its PNG base64
        // is taken as a real image file to attach.
        var png = await page.EvaluateAsync<string>("() => { const c = document.createElement('canvas'); c.width = 40; c.height = 30; c.getContext('2d').fillRect(0, 0, 20, 30); return c.toDataURL('image/png').split(',')[1]; }");
        await page.Locator(".text-compose input[type=file]").SetInputFilesAsync(new FilePayload { Name = "photo.png", MimeType = "image/png", Buffer = Convert.FromBase64String(png) });
        // The attached file shows in the preview strip before sending.
        await Assertions.Expect(page.Locator(".image-viewer .img")).ToHaveCountAsync(1);
        await page.Locator(".text-compose > button").ClickAsync();

        var picture = page.Locator(".conversation .item").Last.Locator("a.ps-img");
        await Assertions.Expect(picture).ToHaveAttributeAsync("href", new Regex(@"^/Attachment/Download/\d+$"));
        var sent = await page.APIRequest.GetAsync(await picture.GetAttributeAsync("href"));
        // The PNG comes back as JPEG, and the preview strip empties once the message is sent.
        Assert.Equal("image/jpeg", sent.Headers["content-type"]);
        await Assertions.Expect(page.Locator(".image-viewer .img")).ToHaveCountAsync(0);
    }

    [Fact]
    public async Task EmojiPicker_TabsScrollToTheGroups_InsertsAtTheCaret_AndKeepsTheMostUsedAcrossAReload()
    {
        var page = await OpenChatAsync();
        var emojiButton = page.Locator(".drop-emoji > button");
        var textarea = page.Locator(".text-compose textarea");
        await emojiButton.ClickAsync();
        var tabs = page.Locator(".nav-pills .nav-link");
        // Nine group tabs show before any use. After the reload there are ten, the added one
        // holding the recent emojis.
        await Assertions.Expect(tabs).ToHaveCountAsync(9);
        // Brings the scroll container into view so the viewport checks below depend only on its
        // inner scrolling.
        await page.Locator(".scroll-style.parent").ScrollIntoViewIfNeededAsync();
        await tabs.Last.ClickAsync();
        // Group element ids start with the group name, with spaces and & turned into underscores;
        // Smileys & Emotion becomes Smileys___Emotion, which the prefix selectors rely on.
        await Assertions.Expect(page.Locator("[id^=Flags-] .emoji").First).ToBeInViewportAsync();
        await Assertions.Expect(page.Locator("[id^=Smileys___Emotion-] .emoji").First).Not.ToBeInViewportAsync();
        await tabs.First.ClickAsync();

        await textarea.FillAsync("ab");
        // ArrowLeft puts the caret between a and b, so each clicked emoji is inserted there in
        // turn.
        await textarea.PressAsync("ArrowLeft");
        await page.GetByText("😃", new() { Exact = true }).ClickAsync();
        await page.GetByText("😀", new() { Exact = true }).ClickAsync();
        await page.GetByText("😀", new() { Exact = true }).ClickAsync();
        await Assertions.Expect(textarea).ToHaveValueAsync("a😃😀😀b");

        await page.ReloadAsync();
        await emojiButton.ClickAsync();
        await Assertions.Expect(tabs).ToHaveCountAsync(10);
        // 😀, clicked twice, comes before 😃, clicked once, so recents are ordered by use count and
        // survive the reload.
        Assert.Equal(["😀", "😃"], await page.Locator("[id^=emoji_recent-] .emoji").AllInnerTextsAsync());
    }
}
