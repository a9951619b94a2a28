// The scrolling of Conversation.razor: its root element is the scroll container of the messages.
export function init(element) {
    // When the conversation is resized (window, mobile keyboard) while its end is in view, the end stays in view.
    let atEnd = false;
    const onScroll = () => atEnd = element.scrollHeight - element.scrollTop - element.clientHeight < 2;
    const observer = new ResizeObserver(() => { if (atEnd) scrollToEnd(element); });
    element.addEventListener('scroll', onScroll);
    observer.observe(element);
    return {
        dispose() {
            observer.disconnect();
            element.removeEventListener('scroll', onScroll);
        }
    };
}

export function scrollToEnd(element) {
    element.scrollTop = element.scrollHeight;
}

// To the mark of the first unread message, else to the end.
export function scrollToNotReadOrToEnd(element) {
    const notRead = element.querySelector('.first-msg-not-read');
    if (notRead)
        element.scrollTop += notRead.getBoundingClientRect().top - element.getBoundingClientRect().top;
    else
        scrollToEnd(element);
}
