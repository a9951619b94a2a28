// The page's scroll for ScrollTopBtn.razor.cs: reports whether the page is scrolled past visibleAtY.
export function initialize(dotNetRef, visibleAtY) {
    let visible = null;
    const report = () => {
        const value = window.scrollY > visibleAtY;
        if (value !== visible) {
            visible = value;
            dotNetRef.invokeMethodAsync('OnVisibilityChanged', value);
        }
    };
    window.addEventListener('scroll', report, { passive: true });
    report();
    return {
        dispose() {
            window.removeEventListener('scroll', report);
        }
    };
}

export function scrollToTop(behavior) {
    window.scrollTo({ top: 0, behavior });
}
