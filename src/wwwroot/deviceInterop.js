// Whether the browser runs on a mobile device, for DeviceInterop.cs.
export function isMobile() {
    return /Mobi|Android|iPhone|iPad|iPod/i.test(navigator.userAgent);
}
