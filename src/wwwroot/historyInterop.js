// The browser's history for HistoryInterop.cs: an entry pushed with a state lets the back button close a modal.
export function back() {
    history.back();
}

export function forward() {
    history.forward();
}

export function pushState(state, url) {
    history.pushState(state, '', url ?? location.href);
}

export function state() {
    return typeof history.state === 'string' ? history.state : null;
}

export function skipScroll() {
    history.scrollRestoration = 'manual';
}
