// Stand-in for the maps service's script (google.maps, which cannot be had here), loaded by the example where the real
// script would be (its setting "MapsScriptUrl"). Only what src/wwwroot/placeAutocompleteInterop.js calls: an Autocomplete
// on an input that suggests places and picks one, and a Geocoder that reverse geocodes a position to the nearest place.
// Both answer from the small place list that the stand-in back end serves (stubs/ExampleBackend/PlacesEndpoints.cs).
const places = fetch(new URL('places', import.meta.url)).then(response => response.json());
const address = place => `${place.name}, ${place.country}`;
const location = place => ({ lat: () => place.lat, lng: () => place.lng });

class Autocomplete {
    #handlers = new Set();
    #place = {};

    constructor(input) {
        const list = document.createElement('div');
        list.className = 'pac-container';
        list.hidden = true;
        list.style.cssText = 'position:absolute; background:white; border:1px solid #ccc; cursor:pointer;';
        document.body.append(list);
        input.addEventListener('blur', () => list.hidden = true);
        input.addEventListener('input', async () => {
            const text = input.value.trim().toLowerCase();
            const found = text ? (await places).filter(p => p.name.toLowerCase().startsWith(text)) : [];
            list.replaceChildren(...found.map(place => {
                const item = document.createElement('div');
                item.className = 'pac-item';
                item.append(Object.assign(document.createElement('span'), { className: 'pac-item-query', textContent: place.name }), ' ' + place.country);
                // On mousedown, as the input keeps the focus
                item.addEventListener('mousedown', event => {
                    event.preventDefault();
                    input.value = address(place);
                    list.hidden = true;
                    this.#place = { name: place.name, formatted_address: address(place), geometry: { location: location(place) } };
                    this.#handlers.forEach(handler => handler());
                });
                return item;
            }));
            const box = input.getBoundingClientRect();
            Object.assign(list.style, { left: `${box.left + scrollX}px`, top: `${box.bottom + scrollY}px`, width: `${box.width}px` });
            list.hidden = found.length === 0;
        });
    }

    getPlace() {
        return this.#place;
    }

    addListener(event, handler) {
        if (event === 'place_changed') {
            this.#handlers.add(handler);
        }
        return { remove: () => this.#handlers.delete(handler) };
    }
}

class Geocoder {
    async geocode({ location: { lat, lng } }) {
        const distance = p => Math.hypot(p.lat - lat, (p.lng - lng) * Math.cos(lat * Math.PI / 180));
        const nearest = (await places).reduce((a, b) => a && distance(a) <= distance(b) ? a : b, null);
        return {
            results: nearest ? [{
                types: ['locality', 'political'],
                formatted_address: address(nearest),
                geometry: { location: location(nearest) },
                address_components: [
                    { long_name: nearest.name, short_name: nearest.name, types: ['locality', 'political'] },
                    { long_name: nearest.country, short_name: nearest.countryCode, types: ['country', 'political'] },
                ],
            }] : [],
        };
    }
}

window.google = { maps: { places: { Autocomplete }, Geocoder } };
