/*
 * Code-behind for a settings page that lists presentation update info through a
 * SettingsPageViewModel, which is created anew each time the page appears. While the page is
 * shown, a dispatcher timer reloads that info every 30 seconds. Changes to UpdateManager's
 * FilesToDownload list toggle the progress bar and restart the timer once downloads stop. The
 * page's handlers open presentations, schedule downloads, import zip or json files, delete local
 * data and change the info URL, often behind LoadingOverlay. OnAppearing must set BindingContext
 * before anything reads ViewModel, and OnDisappearing stops the timer.
 */
using System.Collections.Specialized;
using Presentation_App.Business;
using Presentation_App.DependencyServices;
using Presentation_App.ViewModel;

namespace Presentation_App;
#pragma warning disable IDE0060
public partial class SettingsPage
{
    /// <summary>
    /// True only between OnAppearing and OnDisappearing. The collection-change handler reads it so
    /// the timer is not restarted while the page is hidden. A change is raised only when the value
    /// actually differs.
    /// </summary>
    public bool WindowIsShown
    {
        get { return windowIsShown; }
        private set
        {
            if (windowIsShown == value)
                return;
            windowIsShown = value;
            OnPropertyChanged(nameof(WindowIsShown));
        }
    }
    private bool windowIsShown = false;

    /// <summary>
    /// Casts BindingContext, so it is null until the first OnAppearing; that is why several
    /// handlers check it for null.
    /// </summary>
    private SettingsPageViewModel ViewModel => (SettingsPageViewModel)BindingContext;
    /// <summary>
    /// Holds the most recent timer; StartUpdateTimer stops it before replacing it.
    /// </summary>
    private IDispatcherTimer Timer;

    #region Events
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();
        // Asks WindowDP for fullscreen each time the platform handler is attached or changed.
        new WindowDP().Fullscreen();
    }
    #endregion


    #region Constructors

    public SettingsPage()
    {
        InitializeComponent();

        // Init Events
        UpdateManager.Progress.FilesToDownload.CollectionChanged += FilesToDownload_CollectionChanged;
        ErrorLabel.BindingContext = UpdateManager.Progress;
        ProgressInfo.BindingContext = UpdateManager.Progress;

        NavigationPage.SetHasNavigationBar(this, false);

        InfoUrl.Text = Settings.InfoUrl;
        InitTheme();
    }

    
    // Handling Theme
    private void InitTheme()
    {
        // Merges BasicStyles into this page's resources so its styles can be used by the page's
        // controls.
        Resources.MergedDictionaries.Add(new Resources.Styles.BasicStyles());
    }
   
    

    #endregion

    #region Oberfläche Events

    protected override void OnAppearing()
    {
        base.OnAppearing();
        CloseAppButton.Focus();
        // Each appearance gets a fresh view model; this must come before UpdateProgressBars and
        // InitGrid, which read ViewModel.
        BindingContext = new SettingsPageViewModel();

        // Init Version String
        VersionInfo.Text = "App Version: " + AppInfo.Current.Version.Major.ToString() + "." + AppInfo.Current.Version.Minor.ToString() + "." + AppInfo.Current.Version.Build.ToString();

        VersionInfo.Text += "  DIr: " + Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory;

        UpdateProgressBars();
        Login.UpdateLoginTime();
        InitGrid();
        StartUpdateTimer();

        WindowIsShown = true;
    }
    protected override void OnDisappearing()
    {
        WindowIsShown = false;
        base.OnDisappearing();
        // With the timer stopped, no periodic reloads run while the page is hidden.
        StopUpdateTimer();
    }
    #endregion

    #region Incremental Data
    private void InitGrid()
    {
        ViewModel.ReloadUpdateInfo();
    }
    
    #endregion

    #region UpdateTimer
    private void StartUpdateTimer()
    {
        // Stopping first leaves only the new timer ticking when this is called again, for example
        // on a later OnAppearing or after downloads finish.
        StopUpdateTimer();
        Timer = Application.Current.Dispatcher.CreateTimer();
        Timer.Interval = TimeSpan.FromSeconds(30);
        // Every 30 seconds the tick hands the reload to DoUpdateInfo.
        Timer.Tick += (s, e) =>
        {
            DoUpdateInfo();
        };

        Timer.Start();
    }
    private void DoUpdateInfo()
    {
        // Runs the reload on the thread pool rather than on the dispatcher thread that raised the
        // tick.
        Task.Run(async () => {
            ViewModel.ReloadUpdateInfo();
        });
    }
    private void StopUpdateTimer()
    {
        // Timer is null until the first StartUpdateTimer call.
        if (Timer is null)
            return;

        Timer.Stop();
    }



    #endregion

    #region Buttons
    private async void DeletePresentationsClicked(object sender, EventArgs e)
    {
        var result = await DisplayAlert("Delete all presentations", "All data will be deleted. You need to load the " + 
            "presentation data again using the update function.", "Yes, delete", "No, cancel");
        if (!result)
            return;

        LoadingOverlay.IsVisible = true;
        // The short await lets the UI draw the overlay before the deletion starts.
        await Task.Delay(10);

        DeletePresentations.IsEnabled = false;
        // Local files are cleaned and stored versions cleared first; the view model is then
        // cleared, reloaded and saved so the list matches the emptied storage. The button stays
        // disabled for the duration.
        await DirectoryManager.CleanDirectorys();
        Settings.ClearVersions();
        DeletePresentations.IsEnabled = true;

        LoadingOverlay.IsVisible = false;

        if (ViewModel == null)
            return;

        ViewModel.ClearPresentationData();
        ViewModel.ReloadUpdateInfo();
        ViewModel.SaveCurrentSettings();
    }
    /// <summary>
    /// Sets ProgressBarVisible to match UpdateManager.DownloadIsRunning, writing it only when it
    /// differs.
    /// </summary>
    private async void UpdateProgressBars()
    {
        if (ViewModel == null)
            return;

        if(UpdateManager.DownloadIsRunning)
        {
            if(!ViewModel.ProgressBarVisible)
            {
                ViewModel.ProgressBarVisible = true;
                await Task.Delay(10);
            }
        }else
        {
            if(ViewModel.ProgressBarVisible)
            { 
                ViewModel.ProgressBarVisible = false;
                await Task.Delay(10);
            }
        }
    }

    private void FilesToDownload_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        UpdateProgressBars();

        if (!UpdateManager.DownloadIsRunning && WindowIsShown)
        {
            // When downloads finish or none are running, the periodic refresh is resumed while the
            // page is shown.
            StartUpdateTimer();
        }

        if (ViewModel == null)
            return;

        // Reloads so each row reflects the new download list.
        ViewModel.ReloadUpdateInfo();
    }

    private void CloseApplication(object sender, EventArgs e)
    {
        new WindowDP().Close();
    }
    private async void OpenClicked(object sender, EventArgs e)
    {
        // The button's BindingContext is the row's PresentationSelectorViewModel; any other sender
        // or context is ignored.
        if (sender is not Button button)
            return;
        if (button.BindingContext is not PresentationSelectorViewModel updateInfo)
            return;

        LoadingOverlay.IsVisible = true;
        await Task.Delay(10);

        // The overlay is hidden only after the navigation push completes.
        await Navigation.PushAsync(new PresentationPage( updateInfo.PresentationId ));
        LoadingOverlay.IsVisible = false;
    }
    private async void UpdateClicked(object sender, EventArgs e)
    {
        if (sender is not Button button)
            return;
        if (button.BindingContext is not PresentationSelectorViewModel updateInfo)
            return;

        LoadingOverlay.IsVisible = true;
        await Task.Delay(10);

        // Update Resource Kontent if needed
        StopUpdateTimer();
        List<PresentationSelectorViewModel> downloadContent = new List<PresentationSelectorViewModel>();
        // For any presentation other than RESOURCES (compared case-insensitively, null treated as
        // empty), the RESOURCES entry is queued first if it shows an update or load button.
        // Updating "Demo" while resources need an update gives [RESOURCES, Demo]. Updating
        // "resources" itself gives just [resources].
        if ((updateInfo.PresentationId ?? "").ToUpper() != "RESOURCES")
        {
            PresentationSelectorViewModel resource = ViewModel.Presentations
                .FirstOrDefault(i => (i.PresentationId ?? "").ToUpper() == "RESOURCES");

            if(resource != null)
            {
                if(resource.ShowUpdateButton || resource.ShowLoadButton)
                {
                    downloadContent.Add(resource);
                }
            }
        }
        downloadContent.Add(updateInfo);

        UpdateManager.ScheduleDownloads(downloadContent);

        LoadingOverlay.IsVisible = false;
    }
    private async void BrowseUpdateFileClicked(object sender, EventArgs e)
    {
        // Only a .zip filter for WinUI is given; no filter is set for other platforms.
        FileResult result = await FilePicker.PickAsync(new PickOptions()
        {
            FileTypes = new FilePickerFileType(
                new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI, new[] { ".zip" } } })
        });

        // A cancelled pick returns null, which ends the handler.
        if ((result == null) || (string.IsNullOrWhiteSpace(result.FullPath)))
        {
            return;
        }

        if (sender is not Button button)
            return;
        if (button.BindingContext is not PresentationSelectorViewModel updateInfo)
            return;

        // The progress bar is shown for the whole import, then the list is reloaded.
        ViewModel.ProgressBarVisible = true;
        await Task.Delay(10);

        await UpdateManager.UpdateByFile(updateInfo, result);
        ViewModel.ProgressBarVisible = false;
        ViewModel.ReloadUpdateInfo();
    }

    
    #endregion

    #region Settings
    private async void APIUrlClicked(object sender, EventArgs e)
    {
        LoadingOverlay.IsVisible = true;
        await Task.Delay(10);

        // Stores the typed URL in Settings, then reloads update info from it.
        Settings.InfoUrl = InfoUrl.Text;
        if(ViewModel != null)
        ViewModel.ReloadUpdateInfo();

        LoadingOverlay.IsVisible = false;
    }
    private async void ResetAPIUrlClicked(object sender, EventArgs e)
    {
        LoadingOverlay.IsVisible = true;
        await Task.Delay(10);

        // Restores the default info URL and mirrors it into the text box.
        Settings.InfoUrl = "https://presentation.vendor.example/server/getInfo.json";
        InfoUrl.Text = Settings.InfoUrl;
        if (ViewModel != null)
            ViewModel.ReloadUpdateInfo();

        LoadingOverlay.IsVisible = false;
    }
    #endregion

    #region Temp Json
    private async void BrowseJSONFileClicked(object sender, EventArgs e)
    {
        FileResult result = await FilePicker.PickAsync(new PickOptions()
        {
            FileTypes = new FilePickerFileType(
                new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI, new[] { ".json" } } })
        });

        if ((result == null) || (string.IsNullOrWhiteSpace(result.FullPath)))
        {
            return;
        }

        LoadingOverlay.IsVisible = true;
        await Task.Delay(10);

        try
        {
            // Waits synchronously for the file stream, then reads the whole JSON into memory.
            using var streamReader = new StreamReader(result.OpenReadAsync().Result);
            string jsonData = streamReader.ReadToEnd();

            if (ViewModel != null)
                ViewModel.ReloadUpdateInfo(true, jsonData); 

            // The file path replaces the info URL in both Settings and the text box before the
            // settings are saved.
            InfoUrl.Text = Settings.InfoUrl = result.FullPath;
            ViewModel.SaveCurrentSettings();

        }catch(Exception writeError)
        {
            // Any exception from reading, reloading or saving is shown as an alert; the overlay is
            // still hidden afterwards.
            await DisplayAlert("Error", writeError.Message, "Ok");
        }


        LoadingOverlay.IsVisible = false;
    }
    #endregion

    #region Versions
    private void RadioButtonDefault_Tapped(object sender, TappedEventArgs e)
    {
        // Only a tapped Label whose BindingContext is a row view model is handled; tapping it
        // marks that row as the main presentation.
        if(sender == null || !(sender is Label))
            return;
        if(((Label)sender).BindingContext is not PresentationSelectorViewModel info)
            return;

        info.IsMainPresentation = true;
    }
    private void CheckboxPortfolio_Tapped(object sender, TappedEventArgs e)
    {
        if (sender == null || !(sender is Label))
            return;
        if (((Label)sender).BindingContext is not PresentationSelectorViewModel info)
            return;

        // Each tap flips the row's portfolio flag, so two taps restore it.
        info.ShowInProductPortfolio = !info.ShowInProductPortfolio;
    }
    #endregion
}
#pragma warning restore IDE0060
