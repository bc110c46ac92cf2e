using System.Windows;
using TvWeatherClock.Models;
using TvWeatherClock.SettingsTabs;

namespace TvWeatherClock.Services;

/// <summary>
/// Binds the weather tab to WeatherSettings: the preset places, the custom place with its search,
/// the update interval and the cache.
/// </summary>
public sealed class SettingsWeatherTabController
{
    private static readonly int[] UpdateIntervals = [15, 30, 45, 60];

    private readonly Window _owner;
    private readonly SettingsWeatherTab _tab;
    private readonly OpenMeteoGeocodingService _geocodingService;
    private readonly Action _scheduleApplySettings;
    private readonly SettingsLocationInputController _locationInput;

    public SettingsWeatherTabController(
        Window owner,
        SettingsWeatherTab tab,
        OpenMeteoGeocodingService geocodingService,
        Action scheduleApplySettings)
    {
        _owner = owner;
        _tab = tab;
        _geocodingService = geocodingService;
        _scheduleApplySettings = scheduleApplySettings;
        _tab.LocationCombo.ItemsSource = DefaultLocations.All;
        _tab.IntervalCombo.ItemsSource = UpdateIntervals;
        _locationInput = new SettingsLocationInputController(
            tab.LocationCombo,
            tab.CustomLocationCheck,
            tab.CustomLocationPanel,
            tab.CustomDisplayNameBox,
            tab.CustomPrefectureBox,
            tab.CustomLatitudeBox,
            tab.CustomLongitudeBox);
    }

    public string ErrorMessage => _locationInput.ErrorMessage;

    public void WireEvents()
    {
        _tab.LocationCombo.SelectionChanged += (_, _) => _locationInput.HandleDefaultLocationChanged();
        _tab.CustomLocationCheck.Click += (_, _) => _locationInput.HandleCustomLocationChanged();
        _tab.SearchLocationButton.Click += async (_, _) => await SearchAsync();
        _tab.ApplySearchResultButton.Click += (_, _) => ApplySearchResult();
    }

    /// <summary>
    /// The search box and its result list only prepare a place; nothing is applied until the
    /// result is taken with the apply button.
    /// </summary>
    public bool IsSearchSource(object? source)
    {
        return ReferenceEquals(source, _tab.LocationSearchBox) || ReferenceEquals(source, _tab.LocationSearchResultCombo);
    }

    public void SetWeatherEnabled(bool enabled)
    {
        _tab.WeatherEnabledCheck.IsChecked = enabled;
    }

    public void Load(WeatherSettings weather)
    {
        _tab.WeatherEnabledCheck.IsChecked = weather.Enabled;
        _locationInput.Load(weather.Location);
        _tab.IntervalCombo.SelectedItem = Math.Clamp(weather.UpdateIntervalMinutes, 15, 60);
        _tab.UseCacheCheck.IsChecked = weather.UseCache;
    }

    /// <summary>
    /// Returns false when the custom place does not validate (ErrorMessage says why); the place is
    /// then left as it was, while the other values are still saved.
    /// </summary>
    public bool TrySave(WeatherSettings weather)
    {
        weather.Enabled = _tab.WeatherEnabledCheck.IsChecked == true;
        if (_tab.IntervalCombo.SelectedItem is int minutes)
        {
            weather.UpdateIntervalMinutes = minutes;
        }

        weather.UseCache = _tab.UseCacheCheck.IsChecked == true;
        var previousLocation = weather.Location;
        if (!_locationInput.TrySave(weather))
        {
            return false;
        }

        // The current-location preset is a fresh, unresolved entry; a place already resolved for
        // it is kept, so that saving another setting does not make the weather locate again.
        if (previousLocation.IsCurrentLocation && weather.Location.IsCurrentLocation)
        {
            weather.Location = previousLocation;
        }

        return true;
    }

    /// <summary>
    /// Rebuilds the preset list so the current-location entry is named in the new language; the
    /// list keeps its order, so the selection is restored by index.
    /// </summary>
    public void RefreshLocalizedTexts()
    {
        var selectedIndex = _tab.LocationCombo.SelectedIndex;
        _tab.LocationCombo.ItemsSource = DefaultLocations.All;
        _tab.LocationCombo.SelectedIndex = selectedIndex;
    }

    private async Task SearchAsync()
    {
        var query = _tab.LocationSearchBox.Text.Trim();
        if (query.Length == 0)
        {
            return;
        }

        // The button stays disabled while a search runs, so searches never overlap.
        _tab.SearchLocationButton.IsEnabled = false;
        try
        {
            var results = await _geocodingService.SearchAsync(query, CancellationToken.None);
            _tab.LocationSearchResultCombo.ItemsSource = results;
            _tab.LocationSearchResultCombo.SelectedIndex = results.Count > 0 ? 0 : -1;
            if (results.Count == 0)
            {
                AppMessageBoxService.ShowInformation(_owner, LocalizationService.Get("MessageLocationNotFound"));
            }
        }
        catch (Exception ex)
        {
            AppMessageBoxService.ShowWarning(_owner, LocalizationService.Format("MessageLocationSearchFailed", ex.Message));
        }
        finally
        {
            _tab.SearchLocationButton.IsEnabled = true;
        }
    }

    private void ApplySearchResult()
    {
        if (_tab.LocationSearchResultCombo.SelectedItem is not LocationSearchResult result)
        {
            AppMessageBoxService.ShowInformation(_owner, LocalizationService.Get("MessageSelectSearchResult"));
            return;
        }

        _locationInput.ApplySearchResult(result);
        _scheduleApplySettings();
    }
}
