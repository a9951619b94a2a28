// Stand-in for the maker's ELDELIA.Blazor.JSInterop package: the geolocation module.
// Resolves to { position } or { error } as GeolocationResult reads them.
export function getCurrentPosition() {
    return new Promise(resolve => {
        if (!navigator.geolocation) {
            resolve({ error: { code: 2, message: 'Geolocation is not supported' } });
            return;
        }
        navigator.geolocation.getCurrentPosition(
            p => resolve({ position: { coords: { latitude: p.coords.latitude, longitude: p.coords.longitude, accuracy: p.coords.accuracy }, timestamp: p.timestamp } }),
            e => resolve({ error: { code: e.code, message: e.message } }),
            { timeout: 10000 });
    });
}
