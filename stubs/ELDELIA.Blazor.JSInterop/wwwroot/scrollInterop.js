// Stand-in for the maker's ELDELIA.Blazor.JSInterop package: the scroll module.
// cancelScroll keeps the page at its place through the next history move.
export function cancelScroll() {
    const x = window.scrollX, y = window.scrollY;
    const restoration = history.scrollRestoration;
    history.scrollRestoration = 'manual';
    const restore = () => {
        window.removeEventListener('popstate', restore);
        requestAnimationFrame(() => {
            window.scrollTo(x, y);
            history.scrollRestoration = restoration;
        });
    };
    window.addEventListener('popstate', restore);
}
