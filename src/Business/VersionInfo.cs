/*
 * Stores a version's name, number, URL and size in kilobytes, and raises PropertyChanged only when
 * a setter receives a value different from the current one. Each setter updates its field before
 * notifying, so handlers read the new value.
 */
using System;
using System.ComponentModel;

namespace Presentation_App.Business;

public class VersionInfo : INotifyPropertyChanged
{
    private string _versionName;
    private int _version;
    private string _url;
    private int _sizeKb;

    public event PropertyChangedEventHandler? PropertyChanged;

    public string VersionName
    {
        get => _versionName;
        set
        {
            // Ordinal comparison is case-sensitive, so changing "v1" to "V1" still raises the
            // event, while two nulls count as equal.
            if (string.Equals(_versionName, value, StringComparison.Ordinal))
            {
                return;
            }

            _versionName = value;
            OnPropertyChanged(nameof(VersionName));
        }
    }

    public int Version
    {
        get => _version;
        set
        {
            if (_version == value)
            {
                return;
            }

            _version = value;
            OnPropertyChanged(nameof(Version));
        }
    }

    public string Url
    {
        get => _url;
        set
        {
            if (string.Equals(_url, value, StringComparison.Ordinal))
            {
                return;
            }

            _url = value;
            OnPropertyChanged(nameof(Url));
        }
    }

    public int SizeKb
    {
        get => _sizeKb;
        set
        {
            if (_sizeKb == value)
            {
                return;
            }

            _sizeKb = value;
            OnPropertyChanged(nameof(SizeKb));
        }
    }

    public override string ToString()
    {
        // Null strings appear as empty text in the interpolated result.
        return $"Version: {Version} VersionName: {VersionName} Url: {Url} SizeKB: {SizeKb}";
    }

    protected void OnPropertyChanged(string propertyName)
    {
        // The null-conditional call skips raising the event when there are no subscribers.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
