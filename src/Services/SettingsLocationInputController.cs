/*
 * Keeps a settings form's location controls in step: a preset combo box, a custom-location check
 * box, and a panel of name, prefecture, latitude and longitude boxes. Load picks the preset that
 * matches the stored location, or ticks custom when none matches. The handlers and
 * ApplySearchResult refill the boxes. TrySave writes either the matching preset or a parsed custom
 * location into the settings, or leaves a message in ErrorMessage. _customLocationFallback holds
 * the last applied search result and is cleared whenever the boxes are reloaded.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public sealed class SettingsLocationInputController
{
	private readonly ComboBox _locationCombo;
	private readonly CheckBox _customLocationCheck;
	private readonly StackPanel _customLocationPanel;
	private readonly TextBox _displayNameBox;
	private readonly TextBox _prefectureBox;
	private readonly TextBox _latitudeBox;
	private readonly TextBox _longitudeBox;
	/// <summary>
	/// Null except after ApplySearchResult; Load and both change handlers reset it so stale search
	/// data is not reused.
	/// </summary>
	private WeatherLocation? _customLocationFallback;
	public string ErrorMessage { get ; private set; } = "";
	public SettingsLocationInputController(ComboBox locationCombo, CheckBox customLocationCheck, StackPanel customLocationPanel, TextBox displayNameBox, TextBox prefectureBox, TextBox latitudeBox, TextBox longitudeBox)
	{
		_locationCombo = locationCombo;
		_customLocationCheck = customLocationCheck;
		_customLocationPanel = customLocationPanel;
		_displayNameBox = displayNameBox;
		_prefectureBox = prefectureBox;
		_latitudeBox = latitudeBox;
		_longitudeBox = longitudeBox;
	}
	public void Load(WeatherLocation location)
	{
		_customLocationFallback = null;
		// When nothing matches, the combo still shows its first item, but custom is ticked and the
		// boxes are filled from the stored location.
		var defaultLocation = FindDefaultLocation(location, _locationCombo.Items.OfType<WeatherLocation>());
		_locationCombo.SelectedItem = defaultLocation ?? _locationCombo.Items.OfType<WeatherLocation>().FirstOrDefault();
		_customLocationCheck.IsChecked = defaultLocation == null;
		LoadCustomLocation(location);
		UpdateCustomLocationEnabled();
	}
	public bool TrySave(WeatherSettings weatherSettings)
	{
		ErrorMessage = "";
		var selectedLocation = (WeatherLocation?)_locationCombo.SelectedItem;
		if (_customLocationCheck.IsChecked != true)
		{
			if (selectedLocation == null)
			{
				ErrorMessage = LocalizationService.Get("ValidationLocationRequired");
				return false;
			}
			// Swaps the combo item for the equal entry in DefaultLocations.All, keeping the combo
			// item itself when no entry matches.
			weatherSettings.Location = FindDefaultLocation(selectedLocation, DefaultLocations.All) ?? selectedLocation;
			return true;
		}
		// The fallback passed to the parser is, in order: the search result last applied, then the
		// selected preset, then the stored location; the parser keeps its JMA codes while the typed
		// coordinates are still its own.
		if (LocationInputParser.TryCreateCustomLocation(_displayNameBox.Text, _prefectureBox.Text, _latitudeBox.Text, _longitudeBox.Text, _customLocationFallback ?? selectedLocation ?? weatherSettings.Location, out var location, out var error))
		{
			weatherSettings.Location = location;
			return true;
		}
		ErrorMessage = error;
		return false;
	}
	public void ApplySearchResult(LocationSearchResult result)
	{
		_customLocationCheck.IsChecked = true;
		_displayNameBox.Text = result.Name;
		_prefectureBox.Text = result.Prefecture;
		// Four decimals with a '.' separator in every culture, e.g. 35.681236 becomes "35.6812".
		_latitudeBox.Text = result.Latitude.ToString("0.####", CultureInfo.InvariantCulture);
		_longitudeBox.Text = result.Longitude.ToString("0.####", CultureInfo.InvariantCulture);
		// Sets no JMA codes, so the parser gets the search result's name and coordinates but none
		// of a preset's codes.
		_customLocationFallback = CreateSearchResultFallback(result);
		UpdateCustomLocationEnabled();
	}
	public void HandleCustomLocationChanged()
	{
		// Acts only on switching to custom, seeding the boxes from the chosen preset; unticking
		// just swaps which controls are enabled.
		if (_customLocationCheck.IsChecked == true && _locationCombo.SelectedItem is WeatherLocation location)
		{
			_customLocationFallback = null;
			LoadCustomLocation(location);
		}
		UpdateCustomLocationEnabled();
	}
	public void HandleDefaultLocationChanged()
	{
		// Keeps the hidden custom boxes showing the newly chosen preset.
		if (_customLocationCheck.IsChecked != true && _locationCombo.SelectedItem is WeatherLocation location)
		{
			_customLocationFallback = null;
			LoadCustomLocation(location);
		}
	}
	private void LoadCustomLocation(WeatherLocation location)
	{
		_displayNameBox.Text = location.DisplayName;
		_prefectureBox.Text = location.Prefecture;
		_latitudeBox.Text = location.Latitude.ToString("0.####", CultureInfo.InvariantCulture);
		_longitudeBox.Text = location.Longitude.ToString("0.####", CultureInfo.InvariantCulture);
	}
	private void UpdateCustomLocationEnabled()
	{
		var isCustom = _customLocationCheck.IsChecked == true;
		_locationCombo.IsEnabled = !isCustom;
		_customLocationPanel.IsEnabled = isCustom;
		_customLocationPanel.Visibility = isCustom ? Visibility.Visible : Visibility.Collapsed;
	}
	private static WeatherLocation? FindDefaultLocation(WeatherLocation location, IEnumerable<WeatherLocation> candidates)
	{
		// Current-location entries match each other whatever their coordinates. Other entries must
		// agree within 0.0001 degrees and have the same JmaOfficeCode, so 35.68120 against
		// 35.68125 (a 0.00005 difference) still matches.
		if (location.IsCurrentLocation)
		{
			return candidates.FirstOrDefault(defaultLocation => defaultLocation.IsCurrentLocation);
		}
		return candidates.FirstOrDefault(defaultLocation =>
				!defaultLocation.IsCurrentLocation &&
				Math.Abs(defaultLocation.Latitude - location.Latitude) < 0.0001 &&
				Math.Abs(defaultLocation.Longitude - location.Longitude) < 0.0001 &&
				defaultLocation.JmaOfficeCode == location.JmaOfficeCode);
	}
	private static WeatherLocation CreateSearchResultFallback(LocationSearchResult result)
	{
		return new WeatherLocation
		{
			DisplayName = result.Name,
			Prefecture = result.Prefecture,
			Latitude = result.Latitude,
			Longitude = result.Longitude,
			IsCurrentLocation = false,
		};
	}
}
