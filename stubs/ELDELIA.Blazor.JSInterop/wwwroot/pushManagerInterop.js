// Stand-in for the maker's ELDELIA.Blazor.JSInterop package: the push manager module.
export function isSupported() {
    return 'serviceWorker' in navigator && 'PushManager' in window && 'Notification' in window;
}

async function registration() {
    return await navigator.serviceWorker.getRegistration() ?? await navigator.serviceWorker.ready;
}

export async function permissionState() {
    const reg = await navigator.serviceWorker.getRegistration();
    if (reg) {
        return await reg.pushManager.permissionState({ userVisibleOnly: true });
    }
    return Notification.permission === 'default' ? 'prompt' : Notification.permission;
}

export async function getSubscription() {
    const reg = await navigator.serviceWorker.getRegistration();
    const subscription = reg ? await reg.pushManager.getSubscription() : null;
    return subscription ? subscription.toJSON() : null;
}

export async function subscribe(applicationServerKey) {
    const reg = await registration();
    const subscription = await reg.pushManager.subscribe({ userVisibleOnly: true, applicationServerKey });
    return subscription.toJSON();
}

export async function unsubscribe() {
    const reg = await navigator.serviceWorker.getRegistration();
    const subscription = reg ? await reg.pushManager.getSubscription() : null;
    if (subscription) {
        await subscription.unsubscribe();
    }
}
