/*
 * Runs OpenMeteoGeocodingService against a canned HTTP response and checks both the parsed search
 * results and the query it sends.
 */
using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class GeocodingTests
{
    [Fact]
    public async Task ResultsAreParsed()
    {
        var handler = new FakeHttpHandler("""
            {"results":[{"id":1860243,"name":"Kanazawa","latitude":36.59444,"longitude":136.62556,"country":"Japan","admin1":"Ishikawa"},
                        {"id":2,"name":"Kanazawa","latitude":35.3,"longitude":139.6}],"generationtime_ms":0.6}
            """);

        // Each result keeps name, admin1, latitude and longitude; id and country are not carried
        // over, and a missing admin1 becomes an empty string.
        var results = await new OpenMeteoGeocodingService(new HttpClient(handler)).SearchAsync("Kanazawa", default);

        Assert.Equal([new LocationSearchResult("Kanazawa", "Ishikawa", 36.59444, 136.62556), new LocationSearchResult("Kanazawa", "", 35.3, 139.6)], results);
        var query = handler.Requests.Single().Query;
        Assert.Contains("name=Kanazawa", query);
        // The language parameter comes from the current UI language.
        Assert.Contains("language=" + LocalizationService.GetOpenMeteoGeocodingLanguageCode(), query);
    }

    [Fact]
    public async Task NoResultsGiveAnEmptyList()
    {
        var handler = new FakeHttpHandler("""{"generationtime_ms":0.4}""");

        // A response with no results array gives an empty list rather than null or an exception.
        Assert.Empty(await new OpenMeteoGeocodingService(new HttpClient(handler)).SearchAsync("Nowhere", default));
    }
}
