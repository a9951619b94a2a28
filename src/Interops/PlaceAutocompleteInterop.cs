/*
 * Bridges a place autocomplete input to its script module and turns coordinates into a city.
 * InitAsync binds the input element to a PlaceAutocomplete reference. GetCityAsync deserializes
 * the script result into CityModel, whose GetFullName builds a display label.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.Components.Interops;

public class PlaceAutocompleteInterop : BaseInterop
{
    public PlaceAutocompleteInterop(IJSRuntime jsRuntime)
        : base(jsRuntime, "placeAutocompleteInterop.js")
    { }

    public async ValueTask<IJSObjectReference> InitAsync(ElementReference element, DotNetObjectReference<PlaceAutocomplete> currentComponentReference)
    {
        var module = await ModuleTask.Value;
        return await module.InvokeAsync<IJSObjectReference>("init", element, currentComponentReference);
    }

    /// <summary>
    /// The script result is deserialized into CityModel; properties it leaves out keep their
    /// empty-string defaults.
    /// </summary>
    public async ValueTask<CityModel> GetCityAsync(double lat, double lng)
    {
        var module = await ModuleTask.Value;
        return await module.InvokeAsync<CityModel>("getCity", lat, lng);
    }
}

/// <summary>
/// Holds one reverse-geocoded place; every property starts as an empty string, not null.
/// </summary>
public class CityModel
{
    public string Name { get; set; } = string.Empty;
    public string NameAlt { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
    public string CountryCode { get; set; } = string.Empty;

    /// <summary>
    /// Name wins over NameAlt, and Country over CountryCode. A comma is added only when a name came
    /// first, so Name "" with NameAlt "Lyon" and Country "France" gives "Lyon, France".
    /// </summary>
    public string GetFullName()
    {
        var result = string.Empty;

        if (!string.IsNullOrWhiteSpace(Name))
        {
            result = Name;
        }
        else if (!string.IsNullOrWhiteSpace(NameAlt))
        {
            result = NameAlt;
        }

        if (!string.IsNullOrWhiteSpace(Country))
        {
            result += $"{(string.IsNullOrWhiteSpace(result) ? string.Empty : ", ")}{Country}";
        }
        else if (!string.IsNullOrWhiteSpace(CountryCode))
        {
            // With no name parts and only CountryCode "FR", this gives "FR"; if all four are
            // blank, the result is "".
            result += $"{(string.IsNullOrWhiteSpace(result) ? string.Empty : ", ")}{CountryCode}";
        }

        return result;
    }
}
