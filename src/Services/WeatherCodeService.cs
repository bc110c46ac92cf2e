/*
 * Turns Open-Meteo weather codes into a localized condition label, a fixed unlocalized category
 * string and a one-character icon. A second method maps a category string back to an icon.
 */
namespace TvWeatherClock.Services;

public static class WeatherCodeService
{
    public static (string Condition, string Category, string Icon) FromOpenMeteo(int? code)
    {
        // Each listed code has its own localization key, while several codes share one category.
        // For example, 63 gives the WeatherRain text, category 雨 and ☂. A null code or any
        // unlisted code, such as 4, falls through to the WeatherUnknown text with category 不明 and
        // ？.
        return code switch
        {
            0 => (LocalizationService.Get("WeatherClearSky"), "晴れ", "☀"),
            1 => (LocalizationService.Get("WeatherSunny"), "晴れ", "☀"),
            2 => (LocalizationService.Get("WeatherPartlyCloudy"), "曇り", "⛅"),
            3 => (LocalizationService.Get("WeatherCloudy"), "曇り", "☁"),
            45 => (LocalizationService.Get("WeatherFog"), "霧", "≋"),
            48 => (LocalizationService.Get("WeatherDepositingRimeFog"), "霧", "≋"),
            51 => (LocalizationService.Get("WeatherLightDrizzle"), "雨", "☂"),
            53 => (LocalizationService.Get("WeatherDrizzle"), "雨", "☂"),
            55 => (LocalizationService.Get("WeatherHeavyDrizzle"), "雨", "☂"),
            56 => (LocalizationService.Get("WeatherLightFreezingDrizzle"), "雨", "☂"),
            57 => (LocalizationService.Get("WeatherFreezingDrizzle"), "雨", "☂"),
            61 => (LocalizationService.Get("WeatherLightRain"), "雨", "☂"),
            63 => (LocalizationService.Get("WeatherRain"), "雨", "☂"),
            65 => (LocalizationService.Get("WeatherHeavyRain"), "雨", "☂"),
            66 => (LocalizationService.Get("WeatherLightFreezingRain"), "雨", "☂"),
            67 => (LocalizationService.Get("WeatherFreezingRain"), "雨", "☂"),
            71 => (LocalizationService.Get("WeatherLightSnow"), "雪", "❄"),
            73 => (LocalizationService.Get("WeatherSnow"), "雪", "❄"),
            75 => (LocalizationService.Get("WeatherHeavySnow"), "雪", "❄"),
            77 => (LocalizationService.Get("WeatherSnowGrains"), "雪", "❄"),
            80 => (LocalizationService.Get("WeatherLightRainShowers"), "雨", "☂"),
            81 => (LocalizationService.Get("WeatherRainShowers"), "雨", "☂"),
            82 => (LocalizationService.Get("WeatherViolentRainShowers"), "雨", "☂"),
            85 => (LocalizationService.Get("WeatherLightSnowShowers"), "雪", "❄"),
            86 => (LocalizationService.Get("WeatherSnowShowers"), "雪", "❄"),
            95 => (LocalizationService.Get("WeatherThunderstorm"), "雷", "⚡"),
            96 => (LocalizationService.Get("WeatherThunderstormWithHail"), "雷", "⚡"),
            99 => (LocalizationService.Get("WeatherHeavyThunderstormWithHail"), "雷", "⚡"),
            _ => (LocalizationService.Get("WeatherUnknown"), "不明", "？")
        };
    }

    public static string IconFromCategory(string category)
    {
        // Matches the exact category strings that FromOpenMeteo produces. The icons agree with
        // that method except for 曇り, which gives ☁ here even for code 2, where FromOpenMeteo
        // returns ⛅. Any other string gets ？.
        return category switch
        {
            "晴れ" => "☀",
            "曇り" => "☁",
            "雨" => "☂",
            "雪" => "❄",
            "雷" => "⚡",
            "霧" => "≋",
            _ => "？"
        };
    }
}
