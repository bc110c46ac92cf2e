namespace TvWeatherClock.Models;

public sealed record LocationSearchResult(string Name, string Prefecture, double Latitude, double Longitude)
{
    /// <summary>
    /// The search result combo shows the name and its region.
    /// </summary>
    public override string ToString() => string.IsNullOrEmpty(Prefecture) ? Name : $"{Name} ({Prefecture})";
}
