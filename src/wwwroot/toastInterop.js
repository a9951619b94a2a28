// Bootstrap's toast for Toast.razor.cs, on the element the component captures.
export function show(element) {
    bootstrap.Toast.getOrCreateInstance(element).show();
}

export function hide(element) {
    bootstrap.Toast.getOrCreateInstance(element).hide();
}

export function isShown(element) {
    return bootstrap.Toast.getOrCreateInstance(element).isShown();
}
