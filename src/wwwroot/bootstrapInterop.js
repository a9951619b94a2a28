// Bootstrap's modal or offcanvas for Modal.cs and Offcanvas.razor.cs: its show/shown/hide/hidden events are passed on
// to the component's JSInvokable OnShow/OnShown/OnHide/OnHidden.
export function bootstrapInterop(component, eventSuffix) {
    const instance = id => bootstrap[component].getOrCreateInstance(document.getElementById(id));
    return {
        initialize(id, dotNetRef) {
            const element = document.getElementById(id);
            const handlers = ['Show', 'Shown', 'Hide', 'Hidden'].map(name => {
                const event = `${name.toLowerCase()}.bs.${eventSuffix}`;
                const handler = () => dotNetRef.invokeMethodAsync('On' + name);
                element.addEventListener(event, handler);
                return [event, handler];
            });
            return {
                dispose() {
                    handlers.forEach(([event, handler]) => element.removeEventListener(event, handler));
                    bootstrap[component].getInstance(element)?.dispose();
                }
            };
        },
        show: id => instance(id).show(),
        hide: id => instance(id).hide(),
        toggle: id => instance(id).toggle(),
    };
}
