// Stand-in for the maker's ELDELIA.Blazor.JSInterop package: the languages module.
export function getLanguage() {
    return navigator.language || (navigator.languages && navigator.languages[0]) || null;
}
