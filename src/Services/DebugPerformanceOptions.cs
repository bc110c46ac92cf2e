/*
 * Turns "--perf" command-line options into a fixed set of settings for a performance run, then
 * lays them over an AppSettings instance. Parse returns null unless the prefix appears somewhere.
 * Each option is looked up in the argument list first, and only then in a regex search of the raw
 * process command line. ApplyTo writes a named profile's presets first and the individually
 * supplied overrides second, so an explicit option beats the profile. ResolveOutputPath picks the
 * file path for the results, and Describe builds a one-line summary of the choices.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class DebugPerformanceOptions
{
    private const string PerformancePrefix = "--perf";
    private const string DefaultProfile = "baseline";

    public bool Enabled { get; private init; }
    public string Profile { get; private init; } = DefaultProfile;
    public TimeSpan Duration { get; private init; } = TimeSpan.FromSeconds(15);
    public TimeSpan SampleInterval { get; private init; } = TimeSpan.FromSeconds(1);
    public string? OutputPath { get; private init; }
    public string? DisplayMode { get; private init; }
    public bool? ShowSeconds { get; private init; }
    public bool? BlinkColon { get; private init; }
    public bool? WeatherEnabled { get; private init; }
    public bool? TopMost { get; private init; }
    public bool? StrongTopMost { get; private init; }
    public bool? AvoidMouseCursor { get; private init; }
    public bool? StartVisible { get; private init; }
    public bool? OpaqueWindow { get; private init; }
    public bool? OutlineEnabled { get; private init; }
    public int? TickerFrameRate { get; private init; }
    public int? TickerStartupDelayMilliseconds { get; private init; }
    public bool? TickerBitmapCacheEnabled { get; private init; }

    /// <summary>
    /// True only when the executing assembly carries a DebuggableAttribute with the JIT optimizer
    /// disabled. A missing attribute gives null, which is not equal to true, so the result is
    /// false.
    /// </summary>
    public static bool IsDebugBuild
        => Assembly.GetExecutingAssembly().GetCustomAttribute<DebuggableAttribute>()?.IsJITOptimizerDisabled == true;

    public static DebugPerformanceOptions? Parse(IReadOnlyList<string> args)
    {
        // A null result tells the caller no performance run was requested. Every instance built by
        // Parse has Enabled set to true.
        if (!ContainsPerformanceOption(args))
        {
            return null;
        }

        // An absent or unparsable duration or sample interval falls back to 15 s and 1000 ms.
        // Supplied values are clamped, so "--perf-sample-ms=50" becomes 100 ms. Nullable overrides
        // stay null when missing or unrecognised, which ApplyOverrides treats as "leave the
        // setting alone".
        return new DebugPerformanceOptions
        {
            Enabled = true,
            Profile = ReadString(args, "--perf-profile") ?? DefaultProfile,
            Duration = TimeSpan.FromSeconds(ReadDouble(args, "--perf-duration", 15, 1, 3600)),
            SampleInterval = TimeSpan.FromMilliseconds(ReadDouble(args, "--perf-sample-ms", 1000, 100, 60000)),
            OutputPath = ReadString(args, "--perf-output"),
            DisplayMode = ReadString(args, "--perf-display-mode"),
            ShowSeconds = ReadBool(args, "--perf-show-seconds"),
            BlinkColon = ReadBool(args, "--perf-blink-colon"),
            WeatherEnabled = ReadBool(args, "--perf-weather"),
            TopMost = ReadBool(args, "--perf-topmost"),
            StrongTopMost = ReadBool(args, "--perf-strong-topmost"),
            AvoidMouseCursor = ReadBool(args, "--perf-avoid-mouse"),
            StartVisible = ReadBool(args, "--perf-start-visible"),
            OpaqueWindow = ReadBool(args, "--perf-opaque-window"),
            OutlineEnabled = ReadBool(args, "--perf-outline"),
            TickerFrameRate = ReadInt(args, "--perf-ticker-fps", 1, 120),
            TickerStartupDelayMilliseconds = ReadInt(args, "--perf-ticker-startup-delay-ms", 0, 5000),
            TickerBitmapCacheEnabled = ReadBool(args, "--perf-ticker-bitmap-cache")
        };
    }

    /// <summary>
    /// The match ignores case and accepts any argument beginning with the prefix, so
    /// "--performance" also counts. The raw command-line check succeeds if "--perf" appears
    /// anywhere in it, including inside another argument's value.
    /// </summary>
    public static bool ContainsPerformanceOption(IReadOnlyList<string> args)
        => args.Any(arg => arg.StartsWith(PerformancePrefix, StringComparison.OrdinalIgnoreCase))
           || Environment.CommandLine.Contains(PerformancePrefix, StringComparison.OrdinalIgnoreCase);

    public void ApplyTo(AppSettings settings)
    {
        // An instance created with the parameterless constructor has Enabled false, so this call
        // leaves the settings unchanged.
        if (!Enabled)
        {
            return;
        }

        // The profile must run before the overrides; in the other order a profile preset would
        // overwrite an option the user passed explicitly.
        ApplyProfile(settings);
        ApplyOverrides(settings);
    }

    public string ResolveOutputPath()
    {
        if (!string.IsNullOrWhiteSpace(OutputPath))
        {
            // Expands %NAME% references and then resolves a relative path against the current
            // working directory.
            return Path.GetFullPath(Environment.ExpandEnvironmentVariables(OutputPath));
        }

        // Creates the log directory before building the default name. The name is stamped to the
        // second in local time, so two runs started in the same second get the same file name.
        AppPaths.EnsureDirectories();
        return Path.Combine(AppPaths.Logs, $"perf_{DateTime.Now:yyyyMMdd_HHmmss}.csv");
    }

    /// <summary>
    /// Unset options become null and are filtered out, so only supplied overrides appear. With
    /// every default this yields "profile=baseline duration=15s sample=1000ms", and the "0.#"
    /// format shows 1.5 seconds as "1.5s". OutputPath is not part of the summary.
    /// </summary>
    public string Describe()
        => string.Join(" ", new[]
        {
            "profile=" + Profile,
            $"duration={Duration.TotalSeconds:0.#}s",
            $"sample={SampleInterval.TotalMilliseconds:0}ms",
            DisplayMode is null ? null : "display=" + DisplayMode,
            ShowSeconds.HasValue ? $"seconds={ShowSeconds.Value}" : null,
            BlinkColon.HasValue ? $"blink={BlinkColon.Value}" : null,
            WeatherEnabled.HasValue ? $"weather={WeatherEnabled.Value}" : null,
            TopMost.HasValue ? $"topmost={TopMost.Value}" : null,
            StrongTopMost.HasValue ? $"strongTopmost={StrongTopMost.Value}" : null,
            AvoidMouseCursor.HasValue ? $"avoidMouse={AvoidMouseCursor.Value}" : null,
            StartVisible.HasValue ? $"startVisible={StartVisible.Value}" : null,
            OpaqueWindow.HasValue ? $"opaqueWindow={OpaqueWindow.Value}" : null,
            OutlineEnabled.HasValue ? $"outline={OutlineEnabled.Value}" : null,
            TickerFrameRate.HasValue ? $"tickerFps={TickerFrameRate.Value}" : null,
            TickerStartupDelayMilliseconds.HasValue ? $"tickerStartupDelayMs={TickerStartupDelayMilliseconds.Value}" : null,
            TickerBitmapCacheEnabled.HasValue ? $"tickerBitmapCache={TickerBitmapCacheEnabled.Value}" : null
        }.Where(value => value is not null));

    private void ApplyProfile(AppSettings settings)
    {
        // Trimming and lower-casing let " Minimal " match. Any unknown name, including the default
        // "baseline", falls through the switch and leaves the settings as they are.
        switch (Profile.Trim().ToLowerInvariant())
        {
            // Turns off seconds, colon blinking, weather, both topmost modes and mouse avoidance,
            // giving the lightest compact clock.
            case "minimal":
                settings.DisplayMode = "CompactClock";
                settings.Clock.ShowSeconds = false;
                settings.Clock.BlinkColon = false;
                settings.Weather.Enabled = false;
                settings.Window.TopMost = false;
                settings.Window.StrongTopMost = false;
                settings.Window.AvoidMouseCursor = false;
                break;
            case "seconds":
                settings.DisplayMode = "CompactClock";
                settings.Clock.ShowSeconds = true;
                settings.Clock.BlinkColon = false;
                break;
            case "blink":
                settings.DisplayMode = "CompactClock";
                settings.Clock.ShowSeconds = false;
                settings.Clock.BlinkColon = true;
                break;
            // Switches to the ticker layout with weather on and leaves the clock flags untouched.
            case "ticker":
                settings.DisplayMode = "DetailTicker";
                settings.Weather.Enabled = true;
                break;
        }
    }

    private void ApplyOverrides(AppSettings settings)
    {
        // A blank or whitespace-only value counts as not supplied. Any other value is passed
        // through NormalizePreset before it is stored.
        if (!string.IsNullOrWhiteSpace(DisplayMode))
        {
            settings.DisplayMode = DisplayModeService.NormalizePreset(DisplayMode);
        }

        if (ShowSeconds.HasValue)
        {
            settings.Clock.ShowSeconds = ShowSeconds.Value;
        }

        if (BlinkColon.HasValue)
        {
            settings.Clock.BlinkColon = BlinkColon.Value;
        }

        if (OutlineEnabled.HasValue)
        {
            settings.Clock.OutlineEnabled = OutlineEnabled.Value;
        }

        if (WeatherEnabled.HasValue)
        {
            settings.Weather.Enabled = WeatherEnabled.Value;
        }

        if (TopMost.HasValue)
        {
            settings.Window.TopMost = TopMost.Value;
        }

        if (StrongTopMost.HasValue)
        {
            settings.Window.StrongTopMost = StrongTopMost.Value;
        }

        if (AvoidMouseCursor.HasValue)
        {
            settings.Window.AvoidMouseCursor = AvoidMouseCursor.Value;
        }

        // This option goes to the Tray section, not the Window section.
        if (StartVisible.HasValue)
        {
            settings.Tray.StartVisible = StartVisible.Value;
        }
    }

    /// <summary>
    /// Accepts both "--opt=value" and "--opt value". Arguments are scanned in order and the first
    /// match wins. In the separated form the next argument is taken even if it is another option:
    /// "--perf-weather --perf-topmost" returns "--perf-topmost", which ReadBool maps to null.
    /// </summary>
    private static string? ReadString(IReadOnlyList<string> args, string optionName)
    {
        for (var i = 0; i < args.Count; i++)
        {
            var arg = args[i];
            if (arg.StartsWith(optionName + "=", StringComparison.OrdinalIgnoreCase))
            {
                return arg[(optionName.Length + 1)..];
            }

            if (string.Equals(arg, optionName, StringComparison.OrdinalIgnoreCase) && i + 1 < args.Count)
            {
                return args[i + 1];
            }
        }

        // Reached only when no argument matched, including when a bare option is the last
        // argument.
        return ReadStringFromRawCommandLine(optionName);
    }

    private static string? ReadStringFromRawCommandLine(string optionName)
    {
        // Matches the option, then "=" or whitespace, then either a double-quoted value or a run
        // of non-space characters. For --perf-output="a b.csv" the quotes are trimmed and a b.csv
        // is returned.
        var pattern = Regex.Escape(optionName) + @"(?:=|\s+)(""[^""]*""|\S+)";
        var match = Regex.Match(Environment.CommandLine, pattern, RegexOptions.IgnoreCase);
        return match.Success ? match.Groups[1].Value.Trim('"') : null;
    }

    private static double ReadDouble(IReadOnlyList<string> args, string optionName, double defaultValue, double min, double max)
    {
        // Parsing a null string fails, so an absent option also returns the default. The invariant
        // culture means the decimal separator is always a period.
        if (!double.TryParse(ReadString(args, optionName), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
        {
            return defaultValue;
        }

        // Out-of-range values are pulled to the nearest limit, for example a duration of 7200
        // becomes 3600.
        return Math.Clamp(value, min, max);
    }

    private static int? ReadInt(IReadOnlyList<string> args, string optionName, int min, int max)
    {
        // A missing or non-integer value such as "1.5" gives null, so the override stays unset.
        // "--perf-ticker-fps=240" is clamped to 120.
        if (!int.TryParse(ReadString(args, optionName), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
        {
            return null;
        }

        return Math.Clamp(value, min, max);
    }

    private static bool? ReadBool(IReadOnlyList<string> args, string optionName)
    {
        var value = ReadString(args, optionName);
        if (value is null)
        {
            return null;
        }

        // Unrecognised words return null, which is treated the same as not supplying the option.
        return value.Trim().ToLowerInvariant() switch
        {
            "true" or "yes" or "on" or "1" => true,
            "false" or "no" or "off" or "0" => false,
            _ => null
        };
    }
}
