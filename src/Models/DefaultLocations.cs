/*
 * Provides preset weather places and matches coordinates to the nearest prefectural seat. The seat
 * table is the only source for both paths. All puts a current-location entry first and then turns
 * every row into a new WeatherLocation. FindNearestDefaultLocation measures a point against every
 * row with DistanceKm and turns the winner into a location only within the cutoff. CreateSeat is
 * the one row-to-location copy that both paths share.
 */
using TvWeatherClock.Services;

namespace TvWeatherClock.Models;

/// <summary>
/// The preset places of the Weather tab: detecting the current location, then the 47 prefectural
/// seats with their JMA forecast office codes.
/// </summary>
public static class DefaultLocations
{
    /// <summary>
    /// A place farther than this from every seat is taken as outside Japan.
    /// </summary>
    private const double MaxNearestDistanceKm = 400;

    /// <summary>
    /// Each row holds a name, a prefecture, latitude and longitude in degrees, and an office code;
    /// row order sets the order of All after its first entry.
    /// </summary>
    private static readonly (string Name, string Prefecture, double Latitude, double Longitude, string OfficeCode)[] Seats =
    [
        ("札幌", "北海道", 43.0642, 141.3469, "016000"),
        ("青森", "青森県", 40.8244, 140.7400, "020000"),
        ("盛岡", "岩手県", 39.7036, 141.1527, "030000"),
        ("仙台", "宮城県", 38.2688, 140.8721, "040000"),
        ("秋田", "秋田県", 39.7186, 140.1024, "050000"),
        ("山形", "山形県", 38.2404, 140.3633, "060000"),
        ("福島", "福島県", 37.7500, 140.4678, "070000"),
        ("水戸", "茨城県", 36.3418, 140.4468, "080000"),
        ("宇都宮", "栃木県", 36.5657, 139.8836, "090000"),
        ("前橋", "群馬県", 36.3911, 139.0608, "100000"),
        ("さいたま", "埼玉県", 35.8570, 139.6489, "110000"),
        ("千葉", "千葉県", 35.6051, 140.1233, "120000"),
        ("東京", "東京都", 35.6895, 139.6917, "130000"),
        ("横浜", "神奈川県", 35.4478, 139.6425, "140000"),
        ("新潟", "新潟県", 37.9026, 139.0236, "150000"),
        ("富山", "富山県", 36.6953, 137.2113, "160000"),
        ("金沢", "石川県", 36.5947, 136.6256, "170000"),
        ("福井", "福井県", 36.0652, 136.2216, "180000"),
        ("甲府", "山梨県", 35.6642, 138.5684, "190000"),
        ("長野", "長野県", 36.6513, 138.1810, "200000"),
        ("岐阜", "岐阜県", 35.3912, 136.7223, "210000"),
        ("静岡", "静岡県", 34.9769, 138.3831, "220000"),
        ("名古屋", "愛知県", 35.1802, 136.9066, "230000"),
        ("津", "三重県", 34.7303, 136.5086, "240000"),
        ("大津", "滋賀県", 35.0045, 135.8686, "250000"),
        ("京都", "京都府", 35.0212, 135.7556, "260000"),
        ("大阪", "大阪府", 34.6863, 135.5200, "270000"),
        ("神戸", "兵庫県", 34.6913, 135.1830, "280000"),
        ("奈良", "奈良県", 34.6851, 135.8329, "290000"),
        ("和歌山", "和歌山県", 34.2261, 135.1675, "300000"),
        ("鳥取", "鳥取県", 35.5036, 134.2383, "310000"),
        ("松江", "島根県", 35.4723, 133.0505, "320000"),
        ("岡山", "岡山県", 34.6618, 133.9344, "330000"),
        ("広島", "広島県", 34.3966, 132.4596, "340000"),
        ("山口", "山口県", 34.1859, 131.4714, "350000"),
        ("徳島", "徳島県", 34.0658, 134.5593, "360000"),
        ("高松", "香川県", 34.3401, 134.0434, "370000"),
        ("松山", "愛媛県", 33.8416, 132.7657, "380000"),
        ("高知", "高知県", 33.5597, 133.5311, "390000"),
        ("福岡", "福岡県", 33.6064, 130.4181, "400000"),
        ("佐賀", "佐賀県", 33.2494, 130.2988, "410000"),
        ("長崎", "長崎県", 32.7448, 129.8737, "420000"),
        ("熊本", "熊本県", 32.7898, 130.7417, "430000"),
        ("大分", "大分県", 33.2382, 131.6126, "440000"),
        ("宮崎", "宮崎県", 31.9111, 131.4239, "450000"),
        ("鹿児島", "鹿児島県", 31.5602, 130.5581, "460100"),
        ("那覇", "沖縄県", 26.2124, 127.6809, "471000"),
    ];

    /// <summary>
    /// Expression-bodied, so each read hands out new objects (settings keep and edit the one they
    /// are given) and the current-location entry is named in the current language.
    /// </summary>
    public static IReadOnlyList<WeatherLocation> All =>
    [
        new WeatherLocation
        {
            // This entry carries only a name and the flag: its coordinates stay 0 and its JMA
            // codes stay null, and nothing here fills them.
            DisplayName = LocalizationService.Get("CurrentLocationAuto"),
            IsCurrentLocation = true
        },
        .. Seats.Select(CreateSeat)
    ];

    /// <summary>
    /// When two seats are equally near, the earlier row wins, because MinBy keeps the first minimum
    /// it finds.
    /// </summary>
    public static WeatherLocation? FindNearestDefaultLocation(double latitude, double longitude)
    {
        // MinBy returns the row but not its distance, so the next line measures the distance again
        // for the winner.
        var nearest = Seats.MinBy(seat => DistanceKm(latitude, longitude, seat.Latitude, seat.Longitude));
        // The cutoff is inclusive, so a seat exactly 400 km away still matches.
        return DistanceKm(latitude, longitude, nearest.Latitude, nearest.Longitude) <= MaxNearestDistanceKm
            ? CreateSeat(nearest)
            : null;
    }

    /// <summary>
    /// Great-circle distance (haversine) on a sphere of the Earth's mean radius.
    /// </summary>
    internal static double DistanceKm(double latitude1, double longitude1, double latitude2, double longitude2)
    {
        // a = sin²(Δlat/2) + cos lat1 · cos lat2 · sin²(Δlon/2), and the distance is 2 · 6371 ·
        // asin(√a). For example, two points one degree of latitude apart on one meridian give a =
        // sin²(0.5°), so the distance is 6371 × π/180 ≈ 111.2 km.
        static double Radians(double degrees) => degrees * Math.PI / 180;
        var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2)
            + Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
        return 2 * 6371 * Math.Asin(Math.Sqrt(a));
    }

    /// <summary>
    /// Copies a row into a new location: JmaAreaCode and LastResolvedAt stay unset and
    /// IsCurrentLocation stays false.
    /// </summary>
    private static WeatherLocation CreateSeat((string Name, string Prefecture, double Latitude, double Longitude, string OfficeCode) seat)
    {
        return new WeatherLocation
        {
            DisplayName = seat.Name,
            Prefecture = seat.Prefecture,
            Latitude = seat.Latitude,
            Longitude = seat.Longitude,
            JmaOfficeCode = seat.OfficeCode
        };
    }
}
