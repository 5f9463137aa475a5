/*
 * Holds the progress texts, bar values, error state and download list for the download queue.
 * Every property setter goes through Set, which stores the value and raises PropertyChanged only
 * when the value really changes, so bound labels update once per change. SetError and ClearError
 * switch the error state in one call, and FilesToDownload holds one DownloadPlan per zip still to
 * fetch.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Presentation_App.Business;

/// <summary>
/// The shared state of the download queue, bound by the settings page's progress and error labels.
/// </summary>
public class ProgressModel : INotifyPropertyChanged
{
    private string _mainText;
    private string _subText;
    private double _mainProgressValue;
    private double _subProgressValue;
    private string _presentation;
    private string _error;
    private bool _showError;

    public event PropertyChangedEventHandler? PropertyChanged;

    public string MainText { get => _mainText; set => Set(ref _mainText, value, nameof(MainText)); }
    public string SubText { get => _subText; set => Set(ref _subText, value, nameof(SubText)); }
    public double MainProgressValue { get => _mainProgressValue; set => Set(ref _mainProgressValue, value, nameof(MainProgressValue)); }
    public double SubProgressValue { get => _subProgressValue; set => Set(ref _subProgressValue, value, nameof(SubProgressValue)); }
    public string Presentation { get => _presentation; set => Set(ref _presentation, value, nameof(Presentation)); }
    public string Error { get => _error; set => Set(ref _error, value, nameof(Error)); }
    public bool ShowError { get => _showError; set => Set(ref _showError, value, nameof(ShowError)); }

    /// <summary>
    /// Get-only, so the collection object is never replaced: bindings see its additions and
    /// removals through CollectionChanged, not PropertyChanged.
    /// </summary>
    public ObservableCollection<DownloadPlan> FilesToDownload { get; } = new ObservableCollection<DownloadPlan>();

    public void SetError(string text)
    {
        // Error is set before ShowError, so a label made visible by ShowError already holds the
        // new text when it appears.
        Error = text;
        ShowError = true;
    }

    public void ClearError()
    {
        // Only hides the error: Error keeps its last text, and the next SetError overwrites it.
        ShowError = false;
    }

    private void Set<T>(ref T field, T value, string propertyName)
    {
        // An equal value returns with no event, e.g. setting MainProgressValue to 0.5 twice raises
        // PropertyChanged once.
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// One zip of one presentation version, queued for download and unpacking.
    /// </summary>
    public class DownloadPlan
    {
        public string Url { get; set; }
        public string Name { get; set; }
        public string Presentation { get; set; }
        public int Version { get; set; }
        public string VersionName { get; set; }
        public bool Completed { get; set; }
    }
}
