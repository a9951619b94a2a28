// The maps service's places for PlaceAutocomplete.cs (google.maps, loaded by the app): the autocomplete of the input
// passes the chosen place on to OnJSPlaceChanged, and getCity reverse geocodes a position to a CityModel.
export function init(element, dotNetRef) {
    const autocomplete = new google.maps.places.Autocomplete(element, { types: ['(cities)'], fields: ['formatted_address', 'geometry'] });
    const listener = autocomplete.addListener('place_changed', () => {
        const place = autocomplete.getPlace();
        if (place.geometry) {
            dotNetRef.invokeMethodAsync('OnJSPlaceChanged', { lat: place.geometry.location.lat(), lng: place.geometry.location.lng(), formattedAddress: place.formatted_address });
        }
    });
    return {
        dispose() {
            listener.remove();
        }
    };
}

export async function getCity(lat, lng) {
    const { results } = await new google.maps.Geocoder().geocode({ location: { lat, lng } });
    const components = results.find(r => r.types.includes('locality'))?.address_components;
    if (!components) {
        return null;
    }
    const part = type => components.find(c => c.types.includes(type));
    return { name: part('locality')?.long_name, nameAlt: part('administrative_area_level_1')?.long_name, country: part('country')?.long_name, countryCode: part('country')?.short_name };
}
