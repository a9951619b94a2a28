// Bootstrap's offcanvas for Offcanvas.razor.cs: its events are passed on to the component's JSInvokable methods.
const events = { 'show.bs.offcanvas': 'OnShow', 'shown.bs.offcanvas': 'OnShown', 'hide.bs.offcanvas': 'OnHide', 'hidden.bs.offcanvas': 'OnHidden' };

export function initialize(id, dotNetRef) {
    const element = document.getElementById(id);
    const handlers = Object.entries(events).map(([event, method]) => {
        const handler = () => dotNetRef.invokeMethodAsync(method);
        element.addEventListener(event, handler);
        return [event, handler];
    });
    return {
        dispose() {
            handlers.forEach(([event, handler]) => element.removeEventListener(event, handler));
            bootstrap.Offcanvas.getInstance(element)?.dispose();
        }
    };
}

export function show(id) {
    bootstrap.Offcanvas.getOrCreateInstance(document.getElementById(id)).show();
}

export function hide(id) {
    bootstrap.Offcanvas.getOrCreateInstance(document.getElementById(id)).hide();
}

export function toggle(id) {
    bootstrap.Offcanvas.getOrCreateInstance(document.getElementById(id)).toggle();
}
