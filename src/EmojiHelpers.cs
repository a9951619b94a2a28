/*
 * Loads the embedded emoji list once, when the class is first used, and exposes it two ways:
 * grouped by group name, and as one flat list built from those groups.
 */
using System.Reflection.Emit;
using System.ComponentModel.DataAnnotations.Schema;
using ELDELIA.Utilities;
using ELDELIA.Blazor.Components.Services;
using System.Threading.Channels;
namespace ELDELIA.Blazor.Components;

public class EmojiHelpers
{
    /// <summary>
    /// Static initializers run in text order, so this runs before Emojis, which reads it; if it
    /// were null, Emojis would be null too.
    /// </summary>
    public static List<IGrouping<string, EmojiItem>>? EmojisGrouped { get; set; } = LoadGroups();


    public static List<EmojiItem>? Emojis { get; set; } = EmojisGrouped?.SelectMany(d => d).ToList();

    /// <summary>
    /// Reads the emoji data embedded by the build (unicode-emoji-json's data-by-group.json), grouped by their Unicode group name
    /// </summary>
    private static List<IGrouping<string, EmojiItem>> LoadGroups()
    {
        using var stream = typeof(EmojiHelpers).Assembly.GetManifestResourceStream("emojis.json")!;
        using var json = System.Text.Json.JsonDocument.Parse(stream);
        // Each emoji is paired with its parent group's name, and GroupBy then gathers the items
        // again by that name, keeping groups in the order their names first appear.
        return json.RootElement.EnumerateArray()
            .SelectMany(group => group.GetProperty("emojis").EnumerateArray()
                .Select(emoji => (Group: group.GetProperty("name").GetString()!, Item: new EmojiItem { Emoji = emoji.GetProperty("emoji").GetString()! })))
            .GroupBy(d => d.Group, d => d.Item)
            .ToList();
    }
}
