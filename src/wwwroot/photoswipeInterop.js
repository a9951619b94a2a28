// PhotoSwipe (npm photoswipe, copied by the app under lib/photoswipe/): the links matching children in the element
// of the id open in a gallery, sized by their data-pswp-width and data-pswp-height.
import PhotoSwipeLightbox from '../../lib/photoswipe/photoswipe-lightbox.esm.min.js';
import PhotoSwipe from '../../lib/photoswipe/photoswipe.esm.min.js';

const lightboxes = new Map();

export function init(id, children) {
    lightboxes.get(id)?.destroy();
    const lightbox = new PhotoSwipeLightbox({ gallery: '#' + id, children, pswpModule: PhotoSwipe });
    lightbox.init();
    lightboxes.set(id, lightbox);
}

function open(id, children, last) {
    if (!lightboxes.has(id))
        init(id, children);
    const count = document.getElementById(id).querySelectorAll(children).length;
    lightboxes.get(id).loadAndOpen(last ? count - 1 : 0);
}

export function openFirst(id, children) {
    open(id, children, false);
}

export function openLast(id, children) {
    open(id, children, true);
}
