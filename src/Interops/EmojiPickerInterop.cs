/*
 * Forwards emoji picker actions to the emoji picker script module.
 */
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class EmojiPickerInterop : BaseInterop
{
    public EmojiPickerInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "emojiPickerInterop.js")
    { }

    /// <summary>
    /// The input is located by CSS selector, not by an ElementReference, and the text is inserted
    /// script-side.
    /// </summary>
    public async ValueTask InsertTextAtCursorAsync(string selector, string text)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("insertTextAtCursor", selector, text);
    }

    public async Task ScrollToEmojiAsync(string id)
    {
        var module = await ModuleTask.Value;
        await module.InvokeVoidAsync("scrollToEmoji", id);
    }
}
