using System.Net.Http;
using System.Text.Json;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

/// <summary>
/// Searches places by name through Open-Meteo's geocoding API, with names in the interface
/// language where the API has them (see GetOpenMeteoGeocodingLanguageCode).
/// </summary>
public sealed class OpenMeteoGeocodingService
{
    private const string SearchUrl = "https://geocoding-api.open-meteo.com/v1/search";
    private const int ResultCount = 10;
    private readonly HttpClient _httpClient;

    public OpenMeteoGeocodingService(HttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    /// <summary>
    /// The API leaves "results" out when nothing matches, which gives an empty list.
    /// </summary>
    public async Task<IReadOnlyList<LocationSearchResult>> SearchAsync(string query, CancellationToken cancellationToken)
    {
        var url = $"{SearchUrl}?name={Uri.EscapeDataString(query.Trim())}&count={ResultCount}"
            + $"&language={LocalizationService.GetOpenMeteoGeocodingLanguageCode()}&format=json";
        using var response = await _httpClient.GetAsync(url, cancellationToken);
        response.EnsureSuccessStatusCode();
        await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken);
        using var document = await JsonDocument.ParseAsync(stream, cancellationToken: cancellationToken);
        if (!document.RootElement.TryGetProperty("results", out var results))
        {
            return [];
        }

        return results.EnumerateArray()
            .Select(result => new LocationSearchResult(
                result.GetProperty("name").GetString() ?? "",
                result.TryGetProperty("admin1", out var admin1) ? admin1.GetString() ?? "" : "",
                result.GetProperty("latitude").GetDouble(),
                result.GetProperty("longitude").GetDouble()))
            .ToList();
    }
}
