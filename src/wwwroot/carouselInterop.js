// Bootstrap's carousel for Carousel.razor.cs: its slide events are passed on to the component's JSInvokable methods.
// The listeners stay on the element, which the component keeps: dispose ends only the Bootstrap instance,
// so a new initialization after the items change is made with addListeners false.
export function initialize(id, dotNetRef, addListeners) {
    const element = document.getElementById(id);
    if (addListeners) {
        element.addEventListener('slide.bs.carousel', e => dotNetRef.invokeMethodAsync('OnSlideCarousel', e.direction, e.from, e.to));
        element.addEventListener('slid.bs.carousel', e => dotNetRef.invokeMethodAsync('OnSlidCarousel', e.direction, e.from, e.to));
    }
    bootstrap.Carousel.getOrCreateInstance(element);
    return {
        dispose() {
            bootstrap.Carousel.getInstance(element)?.dispose();
        }
    };
}

export function to(id, index) {
    bootstrap.Carousel.getOrCreateInstance(document.getElementById(id)).to(index);
}
