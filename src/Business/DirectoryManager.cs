/*
 * Maps each presentation category (an id used as a subfolder name) to three parallel folders, Web,
 * Zips and Temp, either relative or rooted in the app data directory, and creates, inspects and
 * deletes them. EnsureDirectory builds all three for one category, while HasUnusedDirectorys and
 * CleanUnusedDirectorys compare the subfolder names in the three roots with the PresentationId
 * values of a view-model list and report or remove those without a match. HasFiles and GetHtmlFile
 * look only under Web.
 */
using Presentation_App.Helpers;
using Presentation_App.ViewModel;

namespace Presentation_App.Business;

public static class DirectoryManager
{
    /// <summary>
    /// With fullFolder false the result is relative, e.g. Web/abc for category abc; with true it is
    /// rooted in AppDataDirectory. The Zip and Temp variants below follow the same pattern.
    /// </summary>
    public static string GetWebFolder(string category, bool fullFolder)
    {
        string result = Path.Combine("Web", category);

        if (fullFolder)
        {
            result = Path.Combine(FileSystem.Current.AppDataDirectory, result);
        }

        return result;
    }

    public static string GetZipFolder(string category, bool fullFolder)
    {
        string result = Path.Combine("Zips", category);

        if (fullFolder)
        {
            result = Path.Combine(FileSystem.Current.AppDataDirectory, result);
        }

        return result;
    }

    public static string GetTempFolder(string category, bool fullFolder)
    {
        string result = Path.Combine("Temp", category);

        if (fullFolder)
        {
            result = Path.Combine(FileSystem.Current.AppDataDirectory, result);
        }

        return result;
    }

    /// <summary>
    /// Creates the Zips, Temp and Web folders for a category in that order, each rooted in app
    /// data; Directory.CreateDirectory also creates missing parents such as Zips itself. Nothing is
    /// awaited, so the task completes synchronously.
    /// </summary>
    public static async Task EnsureDirectory(string category)
    {
        string folder = GetZipFolder(category, true);

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        folder = GetTempFolder(category, true);

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        folder = GetWebFolder(category, true);

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
    }

    /// <summary>
    /// Hands each root folder to FileHelper.DeleteFilesInFolder; which entries go depends on that
    /// helper.
    /// </summary>
    public static async Task CleanDirectorys()
    {
        string? folder = FileSystem.Current.AppDataDirectory;
        FileHelper.DeleteFilesInFolder(Path.Combine(folder, "Web"));
        FileHelper.DeleteFilesInFolder(Path.Combine(folder, "Temp"));
        FileHelper.DeleteFilesInFolder(Path.Combine(folder, "Zips"));
    }

    /// <summary>
    /// if there is a presentation, that is no more in the list to show, there is an unused Directory in the folders
    /// </summary>
    /// <param name="presentations">Viewmodel</param>
    /// <returns>true: there are unused directorys</returns>
    public static bool HasUnusedDirectorys(List<PresentationSelectorViewModel> presentations)
    {
        // Stops at the first root that reports an unmatched subfolder, checking Web, then Temp,
        // then Zips.
        string? mainpath = FileSystem.Current.AppDataDirectory;

        if (HasUnusedDirectorys(presentations, Path.Combine(mainpath, "Web")))
        {
            return true;
        }

        if (HasUnusedDirectorys(presentations, Path.Combine(mainpath, "Temp")))
        {
            return true;
        }

        if (HasUnusedDirectorys(presentations, Path.Combine(mainpath, "Zips")))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// if there is a presentation, that is no more in the list to show, there is an unused Directory in the folders
    /// </summary>
    /// <param name="presentations">Viewmodel</param>
    /// <returns>true: there are unused directorys</returns>
    private static bool HasUnusedDirectorys(List<PresentationSelectorViewModel> presentations, string folderPath)
    {
        // Any exception, for instance when the root folder does not exist, is treated as no unused
        // folders.
        try
        {
            IEnumerable<string>? directories = Directory.GetDirectories(folderPath);

            foreach (string? dir in directories)
            {
                string lastFolderName = Path.GetFileName(dir);

                // Matching is an exact, case-sensitive comparison of the folder name with
                // PresentationId: a folder named abc is unused if no entry in the list has that
                // id.
                if (!(presentations.Any(x => x.PresentationId == lastFolderName)))
                {
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// Does nothing when the folder for the id is absent, so it can be called for an id that was
    /// never downloaded.
    /// </summary>
    public static void DeleteWebFolder(string presentationId)
    {
        string? folder = FileSystem.Current.AppDataDirectory;

        if (folder == null)
        {
            return;
        }

        string webFolder = Path.Combine(folder, "Web", presentationId);
        if (!Path.Exists(webFolder))
        {
            return;
        }

        FileHelper.DeleteFilesAndFolder(webFolder);
    }

    /// <summary>
    /// Runs the private overload over Web, Temp and Zips in turn without awaiting anything; an
    /// exception from one root stops the remaining ones.
    /// </summary>
    public static async Task CleanUnusedDirectorys(List<PresentationSelectorViewModel> presentations)
    {
        string? folder = FileSystem.Current.AppDataDirectory;

        CleanUnusedDirectorys(presentations, Path.Combine(folder, "Web"));
        CleanUnusedDirectorys(presentations, Path.Combine(folder, "Temp"));
        CleanUnusedDirectorys(presentations, Path.Combine(folder, "Zips"));
    }

    private static void CleanUnusedDirectorys(List<PresentationSelectorViewModel> presentations, string folderPath)
    {
        // Unlike the check above this has no catch, so a missing root makes
        // Directory.GetDirectories throw to the caller.
        IEnumerable<string>? directories = Directory.GetDirectories(folderPath);

        foreach (string dir in directories)
        {
            string lastFolderName = Path.GetFileName(dir);

            // Every subfolder whose name matches no PresentationId is deleted with its contents,
            // so an empty list removes all presentation folders in this root.
            if (!(presentations.Any(x => x.PresentationId == lastFolderName)))
            {
                FileHelper.DeleteFilesAndFolder(dir);
            }
        }
    }

    /// <summary>
    /// check wether there are files in the presentation id folder
    /// </summary>
    public static bool HasFiles(string presentationId)
    {
        // Counts files in all nested subfolders; a folder holding only empty subfolders yields
        // false.
        string folder = Path.Combine(FileSystem.Current.AppDataDirectory, "Web", presentationId);

        if (!Directory.Exists(folder))
        {
            return false;
        }

        string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);

        if (files.Length == 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns a path relative to the presentation's Web folder, preferring html/index.html over a
    /// top-level index.html, or null when neither exists.
    /// </summary>
    public static string? GetHtmlFile(string presentationId)
    {
        string? folder = FileSystem.Current.AppDataDirectory;

        if (File.Exists(Path.Combine(folder, "Web", presentationId, "html", "index.html")))
        {
            return Path.Combine("html", "index.html");
        }
        if (File.Exists(Path.Combine(folder, "Web", presentationId, "index.html")))
        {
            return "index.html";
        }

        return null;
    }
}
