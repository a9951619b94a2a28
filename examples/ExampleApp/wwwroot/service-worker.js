// The example's service worker: shows the notification that a push brings ({ "title": ..., "body": ... }, or plain text).
self.addEventListener('push', event => {
    let data;
    try {
        data = event.data?.json();
    } catch {
        data = { body: event.data?.text() };
    }
    event.waitUntil(self.registration.showNotification(data?.title ?? 'Exemple', { body: data?.body }));
});
