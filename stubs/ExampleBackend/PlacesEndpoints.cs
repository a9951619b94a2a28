// Stand-in for the maps service (which cannot be had here): serves its script's stand-in, stubs/maps/places.js, and the
// small place list that this script suggests places from and reverse geocodes against.
namespace ExampleBackend;

public static class PlacesEndpoints
{
    private static readonly object[] _Places =
    [
        new { Name = "Paris", Country = "France", CountryCode = "FR", Lat = 48.8566, Lng = 2.3522 },
        new { Name = "Lyon", Country = "France", CountryCode = "FR", Lat = 45.7640, Lng = 4.8357 },
        new { Name = "Lille", Country = "France", CountryCode = "FR", Lat = 50.6292, Lng = 3.0573 },
        new { Name = "Marseille", Country = "France", CountryCode = "FR", Lat = 43.2965, Lng = 5.3698 },
        new { Name = "Toulouse", Country = "France", CountryCode = "FR", Lat = 43.6047, Lng = 1.4442 },
        new { Name = "Bordeaux", Country = "France", CountryCode = "FR", Lat = 44.8378, Lng = -0.5792 },
        new { Name = "Bruxelles", Country = "Belgique", CountryCode = "BE", Lat = 50.8503, Lng = 4.3517 },
        new { Name = "Genève", Country = "Suisse", CountryCode = "CH", Lat = 46.2044, Lng = 6.1432 },
        new { Name = "Montréal", Country = "Canada", CountryCode = "CA", Lat = 45.5019, Lng = -73.5674 },
    ];

    public static void MapPlacesEndpoints(this WebApplication app)
    {
        app.MapGet("/stubs/maps/places", () => _Places);
        app.MapGet("/stubs/maps/places.js", (IWebHostEnvironment env) =>
            Results.File(Path.GetFullPath(Path.Combine(env.ContentRootPath, "..", "maps", "places.js")), "text/javascript"));
    }
}
