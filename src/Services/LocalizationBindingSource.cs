using System.ComponentModel;

namespace TvWeatherClock.Services;

/// <summary>
/// XAML binds to BindingSource[key]; Refresh tells every such binding to read its text again.
/// </summary>
public sealed class LocalizationBindingSource : INotifyPropertyChanged
{
    /// <summary>
    /// The property name bindings use for a change of every indexer value.
    /// </summary>
    private const string IndexerName = "Item[]";

    public event PropertyChangedEventHandler? PropertyChanged;

    public string this[string key] => LocalizationService.Get(key);

    public void Refresh() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(IndexerName));
}
