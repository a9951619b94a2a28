namespace ELDELIA.Blazor.Components.Models;

/// <summary>
/// A place chosen in the place autocomplete field.
/// </summary>
public class PlaceAutocompleteValue
{
    /// <summary>
    /// The latitude, or null when no place is chosen.
    /// </summary>
    public double? Lat { get; set; }

    /// <summary>
    /// The longitude, or null when no place is chosen.
    /// </summary>
    public double? Lng { get; set; }

    /// <summary>
    /// The address as shown in the field.
    /// </summary>
    public string FormattedAddress { get; set; } = string.Empty;
}
