/*
 * Downloads and installs presentation updates. It fetches a JSON list of presentations over HTTP,
 * or takes JSON directly, and queues the zip URL of each new version into the shared static
 * Progress model. A background thread then works through that queue. For each plan it fetches a
 * zip into AppData/Zips/<presentation>, unless a non-empty one is already there, extracts it into
 * Temp/<presentation>, copies the result into Web/<presentation> and records the version in
 * Settings. The thread, the WebClient event handlers and UpdateByFile all write Progress text and
 * values, and DownloadIsRunning reads its queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Presentation_App.Helpers;
using Presentation_App.ViewModel;

namespace Presentation_App.Business
{
    /// <summary>
    /// Holds all state statically, so the download flags, the error and Progress are shared by
    /// every caller and thread.
    /// </summary>
    public static class UpdateManager
    {
        /// <summary>
        /// Lock object that makes calls to GetUpdateInfoInner run one at a time.
        /// </summary>
        private static object GetUpdateInfoLocker = false;

        /// <summary>
        /// Raised with the completed DownloadPlan as sender, only after its zip was extracted and
        /// copied into the Web folder.
        /// </summary>
        public static event EventHandler OnDownloadCompleted;

        /// <summary>
        /// Turns JSON into an UpdateInfoRes and never throws. Parse or other failures become
        /// Success = false with a message, and the raw JSON is kept on the result even when parsing
        /// fails.
        /// </summary>
        private static UpdateInfoRes GetUpdateInfoInner(string json)
        {
            lock (GetUpdateInfoLocker)
            {
                var res = new UpdateInfoRes { Success = true, Message = "" };
                try
                {
                    res.Json = json;
                    // Newtonsoft returns null for the JSON literal null, and the loop below then
                    // throws. The general catch turns that into an "Error: …" message.
                    res.Presentations = JsonConvert.DeserializeObject<List<PresentationSelectorViewModel>>(res.Json);
                    foreach(var presentationServer in res.Presentations)
                    {
                        if (presentationServer != null)
                        {
                            Settings.GetVersion(presentationServer.PresentationId);
                        }
                    }

                    return res;
                }
                catch (JsonReaderException)
                {
                    res.Success = false;
                    res.Message = "Error: invalid getInfo.json";
                    return res;
                }
                catch (WebException)
                {
                    res.Success = false;
                    res.Message = "Can't access API URL. Please check internet connection.";
                    return res;
                }
                catch (Exception ex)
                {
                    res.Success = false;
                    res.Message = "Error: " + ex.Message;
                    return res;
                }
            }
        }

        /// <summary>
        /// The HTTP fetch is synchronous and blocks the caller. Only failures of the fetch itself
        /// are caught here, because GetUpdateInfoInner already handles its own.
        /// </summary>
        public static UpdateInfoRes GetUpdateInfo(string address)
        {
            using var client = new WebClient();
            try
            {
                var json = client.DownloadString(address);
                return GetUpdateInfoInner(json);
            }
            catch (WebException)
            {
                return new UpdateInfoRes { Success = false, Message = "Can't access API URL. Please check internet connection." };
            }
            catch (Exception ex)
            {
                return new UpdateInfoRes { Success = false, Message = "Error: " + ex.Message };
            }
        }
        public static UpdateInfoRes LoadUpdateInfoFromJson(string json)
        {
            return GetUpdateInfoInner(json);
        }

        /// <summary>
        /// Each presentation's versions are queued in ascending order, so versions 3, 1, 2 are
        /// queued as 1, 2, 3 and installed oldest first. One thread start covers the whole batch.
        /// </summary>
        public static void ScheduleDownloads(List<PresentationSelectorViewModel> updates)
        {
            if (updates == null)
            {
                return;
            }
            foreach (var update in updates)
            {
                foreach (var newVersion in update.NewVersions.OrderBy(i => i.Version).ToList())
                {
                    ScheduleDownload(newVersion.Url, update.Name, update.PresentationId, newVersion.Version, newVersion.VersionName);
                }
            }
            EnsureDownloadThread();
        }
        public static void ScheduleDownloads(PresentationSelectorViewModel update)
        {
            if (update == null)
            {
                return;
            }
            // Same ascending order as the list overload, for a single presentation.
            foreach (var newVersion in update.NewVersions.OrderBy(i => i.Version))
            {
                ScheduleDownload(newVersion.Url, update.Name, update.PresentationId, newVersion.Version, newVersion.VersionName);
            }
            EnsureDownloadThread();
        }
        /// <summary>
        /// A URL without an http or https scheme (checked case-insensitively) is taken as relative
        /// to the info URL: "v2.zip" becomes InfoUrlWithoutFile + "/v2.zip". Duplicates are then
        /// dropped by exact, case-sensitive comparison of the final URL.
        /// </summary>
        private static void ScheduleDownload(string url, string name, string presentation, int version, string versionName)
        {
            var up = url.ToUpper();
            if (!up.StartsWith("HTTP://") && !up.StartsWith("HTTPS://"))
            {
                url = Settings.InfoUrlWithoutFile + "/" + url;
            }
            if (Progress.FilesToDownload.Any(i => i.Url == url))
            {
                return;
            }
            Progress.FilesToDownload.Add(new ProgressModel.DownloadPlan { Url = url, Name = name, Presentation = presentation, Version = version, VersionName = versionName });
        }
        private static Thread DownloadThread = null;
        /// <summary>
        /// Starts a new thread only when the previous one is missing or finished. Plans added while
        /// a run is in progress are not in that run's snapshot.
        /// </summary>
        public static void EnsureDownloadThread()
        {
            if (DownloadThread != null && DownloadThread.IsAlive)
            {
                return;
            }
            DownloadThread = new Thread(DoDownloadThread);
            DownloadThread.Priority = ThreadPriority.Lowest;
            DownloadThread.Start();
        }
        /// <summary>
        /// Works on a snapshot of the queue and stops at the first plan that fails. The queue is
        /// cleared only when every plan in it is completed, so failed or late-added plans stay
        /// queued.
        /// </summary>
        private static void DoDownloadThread()
        {
            lock (DownloadThread)
            {
                Progress.ClearError();
                var filesToDl = Progress.FilesToDownload.ToList();
                if (filesToDl == null || !filesToDl.Any())
                {
                    return;
                }
                var currentFile = 1;

                foreach (var plan in filesToDl)
                {
                    Progress.Presentation = plan.Presentation;
                    // For example, "Slides: File 2 of 3".
                    Progress.MainText = plan.Name + ": File " + currentFile + " of " + filesToDl.Count;
                    // Blocks this background thread until the async download and unpack finish.
                    if (!Download(plan).Result)
                    {
                        break;
                    }
                    currentFile++;
                }
                Task.Delay(1000).Wait();
                if (!Progress.FilesToDownload.Any(x => x.Completed == false))
                {
                    Progress.FilesToDownload.Clear();
                }
            }
        }

        public static ProgressModel Progress { get; set; } = new ProgressModel();
        /// <summary>
        /// Set before each transfer and cleared by DownloadFileCompleted. DoDownload polls it to
        /// wait for the end of the transfer.
        /// </summary>
        private static bool Downloading = false;
        /// <summary>
        /// Holds the error from the last finished transfer; DoDownload reads it after waiting.
        /// </summary>
        private static Exception DownloadError = null;

        /// <summary>
        /// A null or already completed plan counts as success, so the thread moves on to the next
        /// one. The zip path is AppData/Zips/&lt;presentation&gt;/&lt;last URL segment&gt;; for
        /// example, ".../files/v3.zip" gives "v3.zip".
        /// </summary>
        private static async Task<bool> Download(ProgressModel.DownloadPlan plan)
        {
            if (plan == null || plan.Completed)
            {
                return true;
            }

            // Rejects presentation ids that would resolve outside the Zips, Temp or Web folders
            // before any path is built from them.
            if (!IsPresentationFolderInside(plan.Presentation))
            {
                Progress.SetError("The presentation " + plan.Presentation + " is not a valid folder name.");
                return false;
            }
            
            await DirectoryManager.EnsureDirectory(plan.Presentation);
            plan.Url = (plan.Url ?? "").Trim();
            var folder = FileSystem.AppDataDirectory;
            var fileNameOnly = Path.GetFileName(plan.Url);
            var zipFolder = Path.Combine(folder, "Zips", plan.Presentation);
            var fullZipPath = Path.Combine(zipFolder, fileNameOnly);
            var zipFileExists = false;
            try
            {
                zipFileExists = File.Exists(fullZipPath);
                // A zero-length file is treated as missing, so it gets downloaded again instead of
                // being extracted.
                if (zipFileExists && new FileInfo(fullZipPath).Length <= 0)
                {
                    zipFileExists = false;
                }
            }
            catch (Exception)
            {
                Progress.SetError("The file " + fileNameOnly + " is not a valid filename.");
                return false;
            }

            // An existing non-empty zip is reused and no network call is made.
            if (!zipFileExists && !await DoDownload(plan.Url, fullZipPath))
            {
                return false;
            }

            if (!await UnpackZip(plan, fullZipPath))
            {
                return false;
            }

            OnDownloadCompleted?.Invoke(plan, EventArgs.Empty);
            return true;
        }
        /// <summary>
        /// Path.Combine returns its second argument when that argument is rooted. The absolute
        /// paths passed by Download and UpdateByFile are therefore used unchanged.
        /// </summary>
        private static async Task<bool> UnpackZip(ProgressModel.DownloadPlan plan, string filename)
        {
            var folder = FileSystem.AppDataDirectory;

            var zipFolder = Path.Combine(folder, "Zips", plan.Presentation);
            var fileNameOnly = Path.GetFileName(plan.Url);
            Progress.SubText = "Step 2 of 3: extracting files";
            Progress.SubProgressValue = 0;
            string tempPathRel = Path.Combine("Temp", plan.Presentation);
            var fullZipPath = Path.Combine(folder, filename);
            var tempPath = Path.Combine(folder, tempPathRel);
            // Temp is emptied first so that files from an earlier extraction can't end up in the
            // copy.
            FileHelper.DeleteFilesInFolder(tempPath);

            if (!FileHelper.FileExists(fullZipPath))
            {
                Progress.SetError("Download of file " + fileNameOnly + " failed.");
                return false;

            }

            try
            {
                ZipFile.ExtractToDirectory(fullZipPath, tempPath);
            }
            catch (InvalidDataException)
            {
                // probably its a html file. just try again, hopefully with success
                File.Delete(fullZipPath);
                // Downloads the same URL once more to the same absolute path, then retries
                // extraction one time only.
                if (!await DoDownload(plan.Url, filename))
                {
                    return false;
                }
                FileHelper.DeleteFilesInFolder(tempPath);
                try
                {
                    ZipFile.ExtractToDirectory(fullZipPath, tempPath);
                }
                catch (InvalidDataException)
                {
                    Progress.SetError("The file " + fileNameOnly + " is not a valid zip archive.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Progress.SetError("The file " + fileNameOnly + " has caused an error: " + ex.Message);
                return false;
            }

            Progress.SubProgressValue = 0.95;
            Progress.SubText = "Step 3 of 3: replacing files";

            try
            {
                var targetPath = Path.Combine(folder, "Web", plan.Presentation);
                // Copies the extracted files into Web/<presentation>. Only after this step
                // succeeds is the version saved and the plan marked completed.
                FileHelper.Copy(tempPath, targetPath);
            }
            catch (Exception)
            {
                Progress.SetError("Error while replacing old version for file " + fileNameOnly);
                return false;
            }
            Settings.SetVersion(plan.Name, plan.Presentation, plan.Version, plan.VersionName);
            plan.Completed = true;
            if (Progress != null)
            {
                if (Progress.FilesToDownload != null && Progress.FilesToDownload.Any())
                {
                    // Overall progress is the fraction of completed plans; for example, 1
                    // completed of 3 gives 0.333.
                    Progress.MainProgressValue = (double)Progress.FilesToDownload.Where(i => i.Completed).Count() / Progress.FilesToDownload.Count();
                }
                else
                {
                    Progress.MainProgressValue = 1;
                }
                Progress.SubProgressValue = 1;
                Progress.SubText = "Complete";
            }
            // The zip is removed only after success, so a zip left by a failed run is reused when
            // the plan is retried.
            FileHelper.DeleteFilesInFolder(zipFolder);
            return true;
        }
        /// <summary>
        /// DownloadFileAsync starts the transfer and returns at once. This method then polls the
        /// Downloading flag every second until the completion event clears it, so the end is
        /// noticed up to one second late.
        /// </summary>
        private static async Task<bool> DoDownload(string url, string filename)
        {
            var folder = FileSystem.AppDataDirectory;
            using var client = new WebClient();
            var zipFile = Path.Combine(folder, filename);

            Progress.SubText = "Step 1 of 3: downloading file";
            try
            {
                Downloading = true;
                client.DownloadProgressChanged += DownloadProgressChanged;
                client.DownloadFileCompleted += DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(url), zipFile);
                do
                {
                    await Task.Delay(1000);
                }
                while (Downloading);
                // Handlers are detached so the next WebClient does not share callbacks with this
                // one.
                client.DownloadProgressChanged -= DownloadProgressChanged;
                client.DownloadFileCompleted -= DownloadFileCompleted;
                if (DownloadError != null)
                {
                    Progress.SetError("Error while downloading: " + DownloadError.Message);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Progress.SetError("Error while downloading: " + ex.Message);
                return false;
            }
            finally
            {
                // Clears the flag even when an exception ends the wait early.
                Downloading = false;
            }
        }
        /// <summary>
        /// The main bar shows completed plans plus the current file's share. For example, with 4
        /// plans, 1 completed and 50% downloaded: 0.25 + 0.25 × 0.5 = 0.375, while the sub bar
        /// shows 0.5.
        /// </summary>
        private static void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            var fileCount = Progress.FilesToDownload.Count();
            if (fileCount <= 0)
            {
                Progress.MainProgressValue = 0;
                Progress.SubProgressValue = 0;
                return;
            }
            Progress.SubProgressValue = (double)e.ProgressPercentage / 100;
            var mainpart = (double)Progress.FilesToDownload.Where(i => i.Completed).Count() / fileCount;

            var currentFilePart = 1.0 / fileCount * e.ProgressPercentage / 100;
            mainpart += currentFilePart;
            Progress.MainProgressValue = mainpart;
        }
        /// <summary>
        /// Runs when the transfer ends, whether it succeeded, failed or was cancelled. It hands the
        /// error back and releases the polling loop in DoDownload.
        /// </summary>
        private static void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            DownloadError = e.Error;
            Downloading = false;
        }

        /// <summary>
        /// Each base path ends with a separator, so a sibling folder such as "Web2" doesn't pass as
        /// inside "Web". "../x" resolves outside and is rejected, and "." resolves to the base
        /// itself, which the length check rejects.
        /// </summary>
        private static bool IsPresentationFolderInside(string presentation)
        {
            if (string.IsNullOrEmpty(presentation))
            {
                return false;
            }
            var folder = FileSystem.AppDataDirectory;
            foreach (var sub in new[] { "Zips", "Temp", "Web" })
            {
                var basePath = Path.GetFullPath(Path.Combine(folder, sub)).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(Path.Combine(basePath, presentation));
                if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) || fullPath.Length <= basePath.Length)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Installs from a zip the user picked. The queue is replaced with a single plan, so
        /// DownloadIsRunning is true until the unpack step returns and the queue is cleared.
        /// </summary>
        public static async Task UpdateByFile(PresentationSelectorViewModel updateInfo, FileResult result)
        {
            if (!IsPresentationFolderInside(updateInfo.PresentationId))
            {
                Progress.SetError("The presentation " + updateInfo.PresentationId + " is not a valid folder name.");
                return;
            }
            await DirectoryManager.EnsureDirectory(updateInfo.PresentationId);
            Downloading = true;
            var plan = new ProgressModel.DownloadPlan();
            Progress.Presentation = plan.Name = updateInfo.Name;
            plan.Presentation = updateInfo.PresentationId;
            Progress.MainText = "Update in Progress: copy from local File";
            Progress.MainProgressValue = 0;
            Progress.SubText = "Step 1 of 3: Copy zip to path";
            Progress.SubProgressValue = 0;
            Progress.FilesToDownload.Clear();
            Progress.FilesToDownload.Add(plan);
            var folder = FileSystem.AppDataDirectory;
            var fileName=Path.GetFileName(result.FileName);
            var zipFile = Path.Combine(folder, "Zips", updateInfo.PresentationId, fileName);
            using FileStream output = File.Create(zipFile);
            long bytesTotalRead = 0L;
            // The total comes from the file on disk. Reading 512000 of 1024000 bytes sets sub
            // progress to 0.5 and main to 0.25, because copying fills the first half of the main
            // bar.
            long lTotalLength = new FileInfo(result.FullPath).Length;

            using (Stream stream = await result.OpenReadAsync())
            {
                stream.Seek(0L, SeekOrigin.Begin);
                var buffer = new byte[102400];
                int bytesRead;
                while ((bytesRead = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    await output.WriteAsync(buffer, 0, bytesRead).ConfigureAwait(false);
                    bytesTotalRead += bytesRead;
                    float progressPercentage = (float)bytesTotalRead / lTotalLength;
                    Progress.SubProgressValue = progressPercentage;
                    Progress.MainProgressValue = progressPercentage / 2f;
                }
                output.Close();
            }
            Progress.SubProgressValue = 0;
            Progress.MainProgressValue = 0.5;
            Progress.SubText = "Step 2 of 3: Unzipping ...";

            // Takes the last entry in list order, not the highest number. With no versions,
            // Version keeps its default.
            var lastVersion = updateInfo.Versions.LastOrDefault();
            if(lastVersion != null)
            {
                plan.Version = lastVersion.Version;
            }
            await UnpackZip(plan, zipFile);
            
            Progress.FilesToDownload.Clear();
            Downloading = false;
        }

        /// <summary>
        /// True while anything is queued, including failed plans a run left behind.
        /// </summary>
        public static bool DownloadIsRunning
        {
            get
            {
                return Progress.FilesToDownload.Count > 0;
            }
        }
        /// <summary>
        /// Result of fetching or parsing update info. Success and Message report the outcome, and
        /// Presentations holds the parsed list.
        /// </summary>
        public class UpdateInfoRes
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public string Json { get; set; }
            /// <summary>
            /// Hash of the raw JSON, recomputed on every read.
            /// </summary>
            public string JsonMd5
            {
                get
                {
                    return Md5Helper.GetMd5(Json);
                }
            }
            public List<PresentationSelectorViewModel> Presentations { get; set; }
            public override string ToString()
            {
                return "Sucess: " + Success + " Message: " + Message;
            }
        }
    }
}
