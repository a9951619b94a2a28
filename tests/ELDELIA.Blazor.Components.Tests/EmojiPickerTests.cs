/*
 * Checks the emoji helper's grouping and the rendered picker's click handling, including the
 * recent-emoji list it reads from and writes to localStorage through JS interop. RenderPicker can
 * stub the localStorage read before rendering, so a test can start with stored recents. Saved
 * reads back the last JSON list written under Key. Each picker test renders, clicks an emoji, then
 * inspects that last setItem call.
 */
using System.Text.Json;
using ELDELIA.Blazor.Components.Models;
using ELDELIA.Blazor.Components.Resources;

namespace ELDELIA.Blazor.Components.Tests;

public class EmojiPickerTests : AppTest
{
    /// <summary>
    /// The localStorage key the picker uses for its recent emojis. Both the getItem stub and the
    /// check in Saved match calls against it.
    /// </summary>
    private const string Key = "emoji-picker-recent";

    private IRenderedComponent<EmojiPicker> RenderPicker(List<string> selected, string? stored = null)
    {
        // getItem is stubbed only when a stored value is given. It returns that raw string as it
        // is, so a test can also feed JSON that is not a list.
        if (stored is not null)
            JSInterop.Setup<string>("localStorage.getItem", Key).SetResult(stored);
        var cut = Render<EmojiPicker>(p => p.Add(x => x.OnSelected, e => selected.Add(e)));
        // The emoji spans appear only after an asynchronous render, so this waits up to 20 seconds
        // for the first one before any test looks for elements.
        cut.WaitForElement("span.emoji", TimeSpan.FromSeconds(20));
        return cut;
    }

    private List<EmojiItem> Saved()
    {
        // Last picks the most recent write, so only the final saved state is checked. The indexer
        // and Last throw if setItem was never invoked.
        var call = JSInterop.Invocations["localStorage.setItem"].Last();
        Assert.Equal(Key, call.Arguments[0]);
        // The web defaults match property names without regard to case, so the stored JSON maps
        // onto EmojiItem.
        return JsonSerializer.Deserialize<List<EmojiItem>>((string)call.Arguments[1]!, JsonSerializerOptions.Web)!;
    }

    [Fact]
    public void EmojiHelpers_groups_the_emojis_by_unicode_group()
    {
        Assert.Equal(
            ["Smileys & Emotion", "People & Body", "Animals & Nature", "Food & Drink", "Travel & Places", "Activities", "Objects", "Symbols", "Flags"],
            EmojiHelpers.EmojisGrouped!.Select(g => g.Key));
        Assert.Equal("😀", EmojiHelpers.EmojisGrouped![0].First().Emoji);
        Assert.Contains(EmojiHelpers.Emojis!, e => e.Emoji == "🇫🇷");
    }

    [Fact]
    public async Task EmojiPicker_raises_the_emoji_and_saves_it_as_recent()
    {
        var selected = new List<string>();
        var cut = RenderPicker(selected);

        Assert.Equal(EmojiPickerResx.Smileys___Emotion, cut.Find("div.pt-2.small").TextContent);
        // The pear is found by its text among all spans, whichever group it sits in.
        await cut.FindAll("span.emoji").First(e => e.TextContent == "🍐").ClickAsync(new());

        Assert.Equal(["🍐"], selected);
        var saved = Assert.Single(Saved());
        Assert.Equal(("🍐", 1), (saved.Emoji, saved.UseCount));
    }

    [Fact]
    public async Task EmojiPicker_shows_the_stored_recent_emojis_first()
    {
        var cut = RenderPicker([], """[{"Emoji":"🍋","UseCount":3,"LastUse":"2025-01-01T00:00:00Z"}]""");

        Assert.Equal(EmojiPickerResx.Recent, cut.Find("div.pt-2.small").TextContent);
        // With one stored recent, the first span is that recent emoji. Clicking it raises its
        // count from 3 to 4 instead of adding a second entry, as Single below confirms.
        await cut.FindAll("span.emoji")[0].ClickAsync(new());

        Assert.Equal(("🍋", 4), Saved().Select(e => (e.Emoji, e.UseCount)).Single());
    }

    [Fact]
    public async Task EmojiPicker_counts_a_recent_emoji_clicked_in_its_category()
    {
        var cut = RenderPicker([], """[{"Emoji":"🍇","UseCount":3,"LastUse":"2025-01-01T00:00:00Z"}]""");

        // Last picks the grape in its own group, not its copy in the recent row. The check shows
        // that a category click updates the same entry, 3 becoming 4, without a duplicate.
        await cut.FindAll("span.emoji").Last(e => e.TextContent == "🍇").ClickAsync(new());

        Assert.Equal(("🍇", 4), Saved().Select(e => (e.Emoji, e.UseCount)).Single());
    }

    [Fact]
    public void EmojiPicker_shows_the_emojis_when_the_stored_recent_value_is_no_list()
    {
        var cut = RenderPicker([], """{"Emoji":"🍋"}""");

        Assert.Equal(EmojiPickerResx.Smileys___Emotion, cut.Find("div.pt-2.small").TextContent);
        // An object instead of an array makes the picker drop the stored value through removeItem
        // and fall back to the normal groups.
        Assert.Equal(Key, JSInterop.Invocations["localStorage.removeItem"].Single().Arguments[0]);
    }
}
