// The culture cookie for CultureSelectorInterop.cs, in ASP.NET Core's format (.AspNetCore.Culture = c=fr-FR|uic=fr-FR).
const name = '.AspNetCore.Culture';

export function getCookieCulture() {
    const cookie = document.cookie.split('; ').find(c => c.startsWith(name + '='));
    const parts = cookie ? decodeURIComponent(cookie.substring(name.length + 1)).split('|') : [];
    const part = parts.find(p => p.startsWith('c=')) ?? parts.find(p => p.startsWith('uic='));
    return part ? part.substring(part.indexOf('=') + 1) : null;
}

export function setCookieCulture(culture) {
    document.cookie = `${name}=${encodeURIComponent(`c=${culture}|uic=${culture}`)}; path=/; max-age=31536000; samesite=lax`;
}
