/*
 * A weather place: a name and region for display, coordinates in degrees, optional JMA codes, the
 * current-location flag and LastResolvedAt.
 */
namespace TvWeatherClock.Models;

public sealed class WeatherLocation
{
    public string DisplayName { get; set; } = "";
    public string Prefecture { get; set; } = "";
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string? JmaOfficeCode { get; set; }
    public string? JmaAreaCode { get; set; }
    public bool IsCurrentLocation { get; set; }
    public DateTimeOffset? LastResolvedAt { get; set; }

    /// <summary>
    /// The location combo shows the display name.
    /// </summary>
    public override string ToString() => DisplayName;
}
