/*
 * Backs the settings page with a bindable list of presentations, built from locally stored data
 * merged with the latest update info, and saves the user's choices back to settings and to a
 * generated settings.js. Construction loads the list at once and subscribes to UpdateManager's
 * download-completed event. Each completed download records the loaded version, saves, and
 * reloads. ReloadUpdateInfo takes update info from passed-in JSON or the configured web URL,
 * merges it into the local record, drops presentations the server no longer lists together with
 * their web folders, rebuilds the list on the main thread, and saves.
 */
using static Presentation_App.Business.ProgressModel;
using Presentation_App.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Presentation_App.Helpers;
using Presentation_App.MarkupExtension;
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using static Presentation_App.Business.UpdateManager;

namespace Presentation_App.ViewModel
{
    public class SettingsPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty collection, so the main-thread Clear and Add calls always have an
        /// instance to work on.
        /// </summary>
        ObservableCollection<PresentationSelectorViewModel> presentations = new ObservableCollection<PresentationSelectorViewModel>();
        public ObservableCollection<PresentationSelectorViewModel> Presentations {
            get => presentations;
            set {
                if (Equals(presentations, value)) return;
                presentations = value;
                OnPropertyChanged(nameof(Presentations));
            }
        }


        private string lastUpdate;
        public string LastUpdate
        {
            get => lastUpdate;
            set {
                if (string.Equals(lastUpdate, value, StringComparison.Ordinal)) return;
                lastUpdate = value;
                OnPropertyChanged(nameof(LastUpdate));
            }
        }
        UpdateInfoRes LastUpdateInfo;

        private bool progressBarVisible;
        public bool ProgressBarVisible
        {
            get => progressBarVisible;
            set {
                if (progressBarVisible == value) return;
                progressBarVisible = value;
                OnPropertyChanged(nameof(ProgressBarVisible));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The first reload runs inside the constructor, before the download handler is attached,
        /// so a download finishing during that reload is not seen here.
        /// </summary>
        public SettingsPageViewModel()
        {
            ReloadUpdateInfo(forceReload: true);
            UpdateManager.OnDownloadCompleted += OnFileDownloaded;
        }

        /// <summary>
        /// Any sender triggers the save and the reload; the loaded version is written only when the
        /// sender is a DownloadPlan whose Presentation matches a listed PresentationId.
        /// </summary>
        private void OnFileDownloaded(object sender, EventArgs e)
        {
            if(sender is DownloadPlan plan)
            {
                var pres = Presentations.Where(i => i.PresentationId == plan.Presentation).FirstOrDefault();
                if(pres != null)
                {
                    pres.VersionLoaded = plan.Version;
                    pres.VersionNameLoaded = plan.VersionName;
                }
            }

            // Saving comes before the reload because the reload rebuilds the list from Settings;
            // without it the version just recorded would be replaced by the stored data.
            SaveCurrentSettings();
            ReloadUpdateInfo(forceReload: true);
        }

        public void ClearPresentationData()
        {
            Presentations?.Clear();
        }


        /// <summary>
        /// Guard flag: a call that is not forced returns at once while another reload is marked as
        /// running. forceReload skips this check.
        /// </summary>
        bool UpdateRunning;
        public void ReloadUpdateInfo(bool forceReload = false, string json = null)
        {
            if (UpdateRunning && !forceReload) return;

            UpdateRunning = true;
            var lastLocalPresentationData = Settings.LoadPresentationDataLocal();
            if (lastLocalPresentationData == null) lastLocalPresentationData = new PresentationDataLocal();

            var updateInfo = LoadUpdate(json);
            // New data is loaded when the reload is forced or when the MD5 of the update JSON
            // differs from the one saved last time. With an equal hash, or with no update info,
            // and no force, the list and the stored data stay as they are, and only LastUpdate
            // changes.
            bool loadNewData = forceReload || (lastLocalPresentationData == null || (updateInfo != null && updateInfo.JsonMd5 != lastLocalPresentationData.JsonMSD5));
            if (updateInfo != null && loadNewData)
            {
                if (updateInfo.Presentations != null)
                {
                    // create data from updateInfo
                    foreach (var updateInfoPres in updateInfo.Presentations)
                    {
                        // Entries are matched by PresentationId and updated in place, so fields
                        // kept only locally survive; an unknown id gets a fresh entry appended.
                        var presentationDataLocal = lastLocalPresentationData.Presentations.Where(i => i.PresentationId == updateInfoPres.PresentationId).FirstOrDefault();
                        if (presentationDataLocal == null)
                        {
                            presentationDataLocal = new ();
                            presentationDataLocal.PresentationId = updateInfoPres.PresentationId;
                            lastLocalPresentationData.Presentations.Add(presentationDataLocal);
                        }

                        presentationDataLocal.Name = updateInfoPres.Name;
                        presentationDataLocal.Position = updateInfoPres.Position;

                        // The version list is rebuilt from scratch, so the server's versions
                        // replace the local ones entirely.
                        presentationDataLocal.Versions = new List<VersionInfo>();
                        foreach (var version in updateInfoPres.Versions)
                        {
                            VersionInfo versionInfo = new VersionInfo();
                            presentationDataLocal.Versions.Add(versionInfo);

                            versionInfo.Version = version.Version;
                            versionInfo.VersionName = version.VersionName;
                            versionInfo.Url = version.Url;
                            versionInfo.SizeKb = version.SizeKb;
                        }
                    }
                }


                // delete not available
                if (updateInfo != null && updateInfo.Presentations != null && updateInfo.Presentations.Any())
                {
                    // Pruning runs only when the server lists at least one presentation, so an
                    // empty or missing list never wipes local data. Matches are collected first
                    // and removed afterwards, because the list cannot change while it is being
                    // enumerated.
                    var deleteList = new List<PresentationDataLocal.Presentation>();
                    foreach (var pres in lastLocalPresentationData.Presentations)
                    {
                        if (!updateInfo.Presentations.Any(x => x.PresentationId == pres.PresentationId))
                        {
                            deleteList.Add(pres);
                        }
                    }
                    foreach (var pres in deleteList)
                    {
                        // The presentation's web folder is removed through DirectoryManager before
                        // its record is dropped.
                        DirectoryManager.DeleteWebFolder(pres.PresentationId);
                        lastLocalPresentationData.Presentations.Remove(pres);
                    }
                }
            }

            // load presentations from the local data
            if (loadNewData) {
                // The hash is stored only together with new data, so the next non-forced reload
                // compares against the data actually merged.
                if(updateInfo != null)
                {
                    // save last json hash
                    lastLocalPresentationData.JsonMSD5 = updateInfo.JsonMd5;
                }

                // load local data 
                var presentations = lastLocalPresentationData.Presentations
                    .Where(i => i != null)
                    .OrderBy(i => i.Position)
                    .ThenBy(i => i.HasVersion)
                    .Select(i => new PresentationSelectorViewModel(i, lastLocalPresentationData.MainPresentationId))
                    .ToList();
                // Items are ordered by Position and then by HasVersion (false first) off the UI
                // thread, each gets this view model as ParentModel, and they are swapped into the
                // bound collection on the main thread. BeginInvokeOnMainThread is asynchronous, so
                // the collection may still hold the old items when this method returns.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Presentations.Clear();
                    foreach (var p in presentations)
                    {
                        p.ParentModel = this;
                        Presentations.Add(p);
                    }
                });
            }


            // update status
            if(updateInfo != null && !string.IsNullOrWhiteSpace(updateInfo.Message))
            {
                // A message from the server takes priority; without one, the local time of this
                // reload is shown.
                LastUpdate = updateInfo.Message;
            } 
            else
            {
                LastUpdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }


            
            // This saves the merged record, not the view models, and only when new data was
            // loaded.
            if (loadNewData)
            {
                // save last update info data
                Settings.SavePresentationDataLocal(lastLocalPresentationData);
            }

            LastUpdateInfo = updateInfo;
            UpdateRunning = false;
        }


        #region Settings

        /// <summary>
        /// True only when the main page is a NavigationPage whose current page is a SettingsPage
        /// that reports WindowIsShown.
        /// </summary>
        bool IsSettingPageShown {
            get {
                if (Application.Current == null || Application.Current.MainPage == null) return false;
                var navPage = Application.Current.MainPage as NavigationPage;
                if (navPage == null) return false;
                var settingsPage = navPage.CurrentPage as SettingsPage;
                if (settingsPage == null) return false;
                return settingsPage.WindowIsShown;
            }
        }

        IDispatcherTimer SaveTimer;
        /// <summary>
        /// Does nothing unless the settings page is shown; otherwise it schedules a one-shot save
        /// 0.1 s later on the UI dispatcher. SaveTimer keeps only the most recently created timer.
        /// </summary>
        public void SaveCurrentSettingsDelayed()
        {
            if (!IsSettingPageShown) return;

            SaveTimer = Application.Current.Dispatcher.CreateTimer();
            SaveTimer.IsRepeating = false;
            SaveTimer.Interval = TimeSpan.FromSeconds(0.1);
            SaveTimer.Tick += (s, e) =>
            {
                SaveCurrentSettings();
            };
            SaveTimer.Start();
        }

        public void SaveCurrentSettings()
        {
            // Stops the pending timer so that an immediate save is not followed by a second,
            // delayed one.
            if (SaveTimer != null) SaveTimer.Stop();
            
            Settings.SavePresentationDataLocal(Presentations);
            SaveSettingsJs(Presentations);
        }

        /// <summary>
        /// Writes a JavaScript array of the PresentationIds whose ShowInProductPortfolio is set;
        /// ids A and C give const gProductPortfolioPresentations = ["A","C"]; and none gives an
        /// empty array. Write errors are ignored, and a missing Web folder means no file is
        /// written.
        /// </summary>
        public void SaveSettingsJs(ObservableCollection<PresentationSelectorViewModel> presentations)
        {
            var presentationsToShow = presentations.Where(i => i.ShowInProductPortfolio).Select(i => "\"" + i.PresentationId + "\"").ToList();

            string settingsFileContent = "const gProductPortfolioPresentations = [";
            settingsFileContent += (string.Join(",", presentationsToShow));
            settingsFileContent += "];";

            FileHelper.WriteAllText(Path.Combine(FileSystem.Current.AppDataDirectory, "Web", "settings.js"), settingsFileContent);
        }
        #endregion

        /// <summary>
        /// Passed-in JSON takes priority, then the web info URL when InfoUrlIsWeb is set; otherwise
        /// null, which loads nothing new unless the reload is forced.
        /// </summary>
        private UpdateInfoRes LoadUpdate(string json = null)
        {
            if (!string.IsNullOrWhiteSpace(json))
            {
               return UpdateManager.LoadUpdateInfoFromJson(json);
            }

            if (Settings.InfoUrlIsWeb)
            {
                return UpdateManager.GetUpdateInfo(Settings.InfoUrl);
            }

            return null;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
