using System.Reflection.Emit;
using System.ComponentModel.DataAnnotations.Schema;
using ELDELIA.Utilities;
using ELDELIA.Blazor.Components.Services;
using System.Threading.Channels;
namespace ELDELIA.Blazor.Components;

public class EmojiHelpers
{
    public static List<IGrouping<string, EmojiItem>>? EmojisGrouped { get; set; }


    public static List<EmojiItem>? Emojis { get; set; }

}
