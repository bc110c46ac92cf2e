using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

/// <summary>
/// Names a detected position after the nearest major municipality. The table holds only the
/// large cities, so most of the country gets null and the caller's generic name.
/// </summary>
public static class MunicipalityLocationService
{
    /// <summary>
    /// A position farther than this from every listed municipality is not named after one.
    /// </summary>
    private const double MaxDistanceKm = 20;

    private static readonly Municipality[] Municipalities =
    [
        new("札幌市", "北海道", 43.0621, 141.3544),
        new("旭川市", "北海道", 43.7706, 142.3650),
        new("函館市", "北海道", 41.7687, 140.7288),
        new("仙台市", "宮城県", 38.2682, 140.8694),
        new("さいたま市", "埼玉県", 35.8617, 139.6455),
        new("千葉市", "千葉県", 35.6073, 140.1063),
        new("東京23区", "東京都", 35.6895, 139.6917),
        new("八王子市", "東京都", 35.6664, 139.3160),
        new("横浜市", "神奈川県", 35.4437, 139.6380),
        new("川崎市", "神奈川県", 35.5308, 139.7030),
        new("相模原市", "神奈川県", 35.5714, 139.3733),
        new("新潟市", "新潟県", 37.9162, 139.0364),
        new("金沢市", "石川県", 36.5613, 136.6562),
        new("静岡市", "静岡県", 34.9756, 138.3828),
        new("浜松市", "静岡県", 34.7108, 137.7261),
        new("名古屋市", "愛知県", 35.1815, 136.9066),
        new("京都市", "京都府", 35.0116, 135.7681),
        new("大阪市", "大阪府", 34.6937, 135.5023),
        new("堺市", "大阪府", 34.5733, 135.4830),
        new("神戸市", "兵庫県", 34.6901, 135.1955),
        new("姫路市", "兵庫県", 34.8151, 134.6854),
        new("岡山市", "岡山県", 34.6551, 133.9195),
        new("広島市", "広島県", 34.3853, 132.4553),
        new("松山市", "愛媛県", 33.8392, 132.7657),
        new("北九州市", "福岡県", 33.8834, 130.8752),
        new("福岡市", "福岡県", 33.5904, 130.4017),
        new("熊本市", "熊本県", 32.8031, 130.7079),
        new("鹿児島市", "鹿児島県", 31.5966, 130.5571),
        new("那覇市", "沖縄県", 26.2124, 127.6792),
    ];

    public static Municipality? FindNearestMunicipality(double latitude, double longitude)
    {
        var nearest = Municipalities.MinBy(municipality => DefaultLocations.DistanceKm(latitude, longitude, municipality.Latitude, municipality.Longitude))!;
        return DefaultLocations.DistanceKm(latitude, longitude, nearest.Latitude, nearest.Longitude) <= MaxDistanceKm ? nearest : null;
    }

    public sealed record Municipality(string DisplayName, string Prefecture, double Latitude, double Longitude);
}
