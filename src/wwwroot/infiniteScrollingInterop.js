// InfiniteScrolling.cs: calls its JSInvokable LoadMoreItems while its indicator (at the end, or at the top for Up) is in view
// in its scroll container.
const Up = 1; // InfiniteScrollingDirection.Up

// The nearest ancestor that scrolls, else the page.
function scrollParent(element) {
    for (let e = element.parentElement; e; e = e.parentElement) {
        if (/(auto|scroll)/.test(getComputedStyle(e).overflowY))
            return e;
    }
    return document.scrollingElement;
}

export function initialize(lastItemIndicator, direction, dotNetRef) {
    const scroller = scrollParent(lastItemIndicator);
    if (direction === Up)
        scroller.style.overflowAnchor = 'none'; // the position is kept below, whatever the browser would do
    let loading = false, first = true;
    const observer = new IntersectionObserver(async entries => {
        // An Up list that fills its container starts at its end (the page scrolls there): its top in view at first loads nothing
        const atStart = first && direction === Up && scroller.scrollHeight > scroller.clientHeight;
        first = false;
        if (atStart || loading || !entries.some(e => e.isIntersecting))
            return;
        loading = true;
        const height = scroller.scrollHeight;
        try {
            await dotNetRef.invokeMethodAsync('LoadMoreItems');
        } finally {
            loading = false;
        }
        if (scroller.scrollHeight === height)
            return; // nothing was loaded: the source is empty
        // Items loaded above: the items in view stay in view, even if the page scrolled meanwhile
        if (direction === Up)
            scroller.scrollTop += scroller.scrollHeight - height;
        // Observed anew: called again at once if the indicator is still in view
        observer.unobserve(lastItemIndicator);
        observer.observe(lastItemIndicator);
    }, { root: scroller === document.scrollingElement ? null : scroller });
    observer.observe(lastItemIndicator);
    return {
        dispose() {
            observer.disconnect();
        }
    };
}

export function scrollToEnd(element) {
    const scroller = scrollParent(element);
    scroller.scrollTop = scroller.scrollHeight;
}

export function scrollToTop(element) {
    scrollParent(element).scrollTop = 0;
}

export function scrollIntoView(id) {
    document.getElementById(id)?.scrollIntoView();
}
