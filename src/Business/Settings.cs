/*
 * Persists the presentation list in a JSON file in app data and the info URL in Preferences, and
 * derives from them the current presentation, the URL's base and whether it is an HTTP address.
 * Every read goes back to the file, and every update loads, changes and rewrites the whole file,
 * so changes to a loaded object are lost unless it is saved again. The obsolete Versions property
 * keeps a separate list in Preferences that GetVersion and SetVersion do not read.
 */
using Newtonsoft.Json;
using Presentation_App.Helpers;
using Presentation_App.ViewModel;
using System.Collections.ObjectModel;

namespace Presentation_App.Business;

public static class Settings
{
    /// <summary>
    /// Resolved once, when the class is first used.
    /// </summary>
    private static string SettingsFile = Path.Combine(FileSystem.Current.AppDataDirectory, "PresentationDataLocal.json");

    public const string DefaultUrl = "https://files.example/server/getInfo.json";

    public static string CurrentPresentation
    {
        get
        {
            // Reads the file on every access. The main id wins even if its folder is empty;
            // otherwise the first presentation whose Web folder holds files is chosen, and null is
            // returned when none does.
            PresentationDataLocal resultFromFile = LoadPresentationDataLocal();
            if (resultFromFile == null)
            {
                return "";
            }

            // if there is a main presentation and it has a presentation id, we have found it :-)
            if (!string.IsNullOrWhiteSpace(resultFromFile.MainPresentationId))
            {
                return resultFromFile.MainPresentationId;
            }

            // take the first one
            return (resultFromFile.Presentations
                .Where(i => i.PresentationId != null && DirectoryManager.HasFiles(i.PresentationId))
                .Select(i => i.PresentationId)).FirstOrDefault();
        }
    }

    public static string InfoUrl
    {
        get
        {
            // An empty or whitespace stored value falls back to DefaultUrl, so the getter never
            // returns blank.
            string result = Preferences.Get("InfoUrl", "");
            if (string.IsNullOrWhiteSpace(result))
            {
                return DefaultUrl;
            }

            return result;
        }
        set
        {
            Preferences.Set("InfoUrl", value);
        }
    }

    public static string InfoUrlWithoutFile
    {
        get
        {
            string result = InfoUrl;

            // could be https://files.example/presentation/files/getInfo.json
            // Grundername: https://files.example/presentation/files/

            int slashpos = result.LastIndexOf("/");
            // Trace: for a/b/getInfo.json the last slash is at index 3 and the result is a/b,
            // without the slash; a value with no slash, or only one at index 0, is returned
            // unchanged.
            if (slashpos <= 0)
            {
                return result;
            }

            result = result.Substring(0, slashpos);
            return result;
        }
    }

    public static bool InfoUrlIsWeb
    {
        get
        {
            string url = InfoUrl;

            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            string checker = (url ?? "").ToUpper();
            if (checker.StartsWith("HTTP://") || checker.StartsWith("HTTPS://"))
            {
                return true;
            }

            return false;
        }
    }

    public static PresentationDataLocal LoadPresentationDataLocal()
    {
        try
        {
            string json = Presentation_App.Helpers.FileHelper.ReadAllText(SettingsFile);
            if (string.IsNullOrWhiteSpace(json))
            {
                return new PresentationDataLocal();
            }

            // A file containing only null deserializes to null, which several callers check for.
            // Only FileNotFoundException is turned into an empty model; malformed JSON or other
            // I/O errors reach the caller.
            return JsonConvert.DeserializeObject<PresentationDataLocal>(json);
        }
        catch (FileNotFoundException ex)
        {
            return new PresentationDataLocal();
        }
    }

    public static void SavePresentationDataLocal(PresentationDataLocal modelToSave)
    {
        Presentation_App.Helpers.FileHelper.WriteAllText(SettingsFile, JsonConvert.SerializeObject(modelToSave));
    }

    public static void DeletePresentationDataLocal()
    {
        if (!File.Exists(SettingsFile))
        {
            return;
        }

        File.Delete(SettingsFile);
    }

    /// <summary>
    /// Merges the rows into the stored list by PresentationId: matching entries are updated, new
    /// ids appended, and entries absent from the collection kept. Versions lists stay as stored.
    /// </summary>
    public static void SavePresentationDataLocal(ObservableCollection<PresentationSelectorViewModel> presentations)
    {
        PresentationDataLocal existing = LoadPresentationDataLocal();

        foreach (PresentationSelectorViewModel row in presentations)
        {
            PresentationDataLocal.Presentation? forRow = existing.Presentations.FirstOrDefault(i => i.PresentationId == row.PresentationId);

            if (forRow == null)
            {
                forRow = new PresentationDataLocal.Presentation();
                existing.Presentations.Add(forRow);
            }

            forRow.PresentationId = row.PresentationId;
            forRow.Name = row.Name;

            if (row.IsMainPresentation)
            {
                // The main id is only set here, never cleared, so unticking every row keeps the
                // old main id, and with several main rows the last one wins.
                existing.MainPresentationId = row.PresentationId;
            }

            forRow.ShowInProductPortfolio = row.ShowInProductPortfolio;
            forRow.VersionLoaded = row.VersionLoaded;
            forRow.VersionNameLoaded = row.VersionNameLoaded;
        }

        SavePresentationDataLocal(existing);
    }

    public class VersionEntry
    {
        [Obsolete]
        public string Name { get; set; }
        [Obsolete]
        public string PresentationId { get; set; }
        public int VersionId { get; set; }
        public string VersionName { get; set; }
    }

    [Obsolete]
    public static List<VersionEntry> Versions
    {
        get
        {
            // An empty preference yields an empty list, unreadable JSON yields null.
            string json = Preferences.Get("Versions", "");
            if (string.IsNullOrWhiteSpace(json))
            {
                return new List<VersionEntry>();
            }

            try
            {
                return JsonConvert.DeserializeObject<List<VersionEntry>>(json);
            }
            catch
            {
                return null;
            }
        }
        set
        {
            Preferences.Set("Versions", JsonConvert.SerializeObject(value));
        }
    }

    public static void ClearVersions()
    {
        // Deletes the whole local data file, so presentations and the main id go too, not just
        // versions.
        DeletePresentationDataLocal();
    }

    public static int GetVersion(string presentationId)
    {
        PresentationDataLocal resultFromFile = LoadPresentationDataLocal();
        if (resultFromFile == null)
        {
            return 0;
        }

        PresentationDataLocal.Presentation? forRow = resultFromFile.Presentations.FirstOrDefault(i => i.PresentationId == presentationId);

        if (forRow == null)
        {
            return 0;
        }

        return forRow.VersionLoaded;
    }

    public static void SetVersion(string name, string presentationId, int version, string versionName)
    {
        PresentationDataLocal resultFromFile = LoadPresentationDataLocal();
        if (resultFromFile == null)
        {
            return;
        }

        // Only updates presentations already in the file; an unknown id returns without saving
        // anything.
        PresentationDataLocal.Presentation? forRow = resultFromFile.Presentations.FirstOrDefault(i => i.PresentationId == presentationId);
        if (forRow == null)
        {
            return;
        }

        forRow.VersionLoaded = version;
        forRow.VersionNameLoaded = versionName;

        // Each call appends an entry, so setting the same version twice records it twice;
        // LatestVersion still picks the greatest.
        var newVersion = new VersionInfo();
        forRow.Versions.Add(newVersion);
        newVersion.Version = version;
        newVersion.VersionName = versionName;

        SavePresentationDataLocal(resultFromFile);
    }
}
