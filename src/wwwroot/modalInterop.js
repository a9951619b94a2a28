// Bootstrap's modal for Modal.cs: its events are passed on to the component's JSInvokable methods.
const events = { 'show.bs.modal': 'OnShow', 'shown.bs.modal': 'OnShown', 'hide.bs.modal': 'OnHide', 'hidden.bs.modal': 'OnHidden' };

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
            bootstrap.Modal.getInstance(element)?.dispose();
        }
    };
}

export function show(id) {
    bootstrap.Modal.getOrCreateInstance(document.getElementById(id)).show();
}

export function hide(id) {
    bootstrap.Modal.getOrCreateInstance(document.getElementById(id)).hide();
}

export function toggle(id) {
    bootstrap.Modal.getOrCreateInstance(document.getElementById(id)).toggle();
}
