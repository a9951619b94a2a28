// EmojiPicker.cs and TextArea.cs: the emoji goes in at the caret of the field; a tab scrolls the list to its group.
export function insertTextAtCursor(selector, text) {
    const field = document.querySelector(selector);
    if (!field)
        return;
    field.setRangeText(text, field.selectionStart, field.selectionEnd, 'end');
    field.dispatchEvent(new Event('input', { bubbles: true })); // Blazor's binding reads the new value
}

export function scrollToEmoji(id) {
    const group = document.getElementById(id);
    if (group)
        group.parentElement.scrollTop += group.getBoundingClientRect().top - group.parentElement.getBoundingClientRect().top;
}
