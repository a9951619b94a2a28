// Stand-in for the maker's ELDELIA.Blazor.JSInterop package, which no registry serves: only the members the library calls.
using Microsoft.JSInterop;

namespace ELDELIA.Blazor.JSInterop.Geolocation;

public class GeolocationInterop(IJSRuntime jsRuntime) : BaseInterop(jsRuntime, "./_content/ELDELIA.Blazor.JSInterop", "geolocationInterop.js")
{
    /// <summary>
    /// The browser's position (navigator.geolocation), or the error it gave
    /// </summary>
    public async ValueTask<GeolocationResult> GetCurrentPositionAsync()
    {
        return await (await ModuleTask.Value).InvokeAsync<GeolocationResult>("getCurrentPosition");
    }
}

public class GeolocationResult
{
    public GeolocationPosition? Position { get; set; }
    public GeolocationPositionError? Error { get; set; }
}

public class GeolocationPosition
{
    public GeolocationCoordinates Coords { get; set; } = new();
    public long Timestamp { get; set; }
}

public class GeolocationCoordinates
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public double Accuracy { get; set; }
}

public class GeolocationPositionError
{
    public GeolocationPositionErrorCode Code { get; set; }
    public string? Message { get; set; }
}

/// <summary>
/// The codes of the browser's GeolocationPositionError
/// </summary>
public enum GeolocationPositionErrorCode
{
    PERMISSION_DENIED = 1,
    POSITION_UNAVAILABLE = 2,
    TIMEOUT = 3
}
