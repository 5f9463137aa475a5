/*
 * Static file-system helpers for recursive directory copying, existence checks that treat empty
 * files as missing, shared-read text loading, deleting, writing, and turning a KB count into an MB
 * or GB label. Most failures are swallowed: copying skips files it may not access, and deleting or
 * writing ignores I/O and permission errors, so callers are not told when an operation only partly
 * ran. Copy wraps both paths in DirectoryInfo and passes them to CopyAll, which walks the source
 * tree by recursion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Presentation_App.Helpers
{
    public static class FileHelper
    {
        public static void Copy(string sourceDirectory, string targetDirectory)
        {
            var diSource = new DirectoryInfo(sourceDirectory);
            var diTarget = new DirectoryInfo(targetDirectory);

            CopyAll(diSource, diTarget);
        }

        /// <summary>
        /// Creates the target first (CreateDirectory does nothing if it already exists), then
        /// copies the files at this level and recurses into each subdirectory. Only
        /// UnauthorizedAccessException is skipped per file; a missing source makes GetFiles throw,
        /// and that reaches the caller.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);

            // Copy each file into the new directory.
            foreach (FileInfo fi in source.GetFiles())
            {
                Console.WriteLine(@"Copying {0}\{1}", target.FullName, fi.Name);
                try
                {
                    // Passing true replaces a file of the same name already in the target.
                    fi.CopyTo(Path.Combine(target.FullName, fi.Name), true);
                }
                catch (UnauthorizedAccessException )
                {
                }
            }

            // Copy each subdirectory using recursion.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                // CreateSubdirectory returns the existing folder if one is there, so copying into
                // a partly filled target still works.
                DirectoryInfo nextTargetSubDir =
                    target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Returns true only for a file that exists and has at least one byte. A zero-length file,
        /// or any error while reading its length, gives false.
        /// </summary>
        public static bool FileExists(string fileName)
        {
            if (!File.Exists(fileName)) return false;

            try
            {
                var info = new FileInfo(fileName);
                return info.Length != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string ReadAllText(string filename)
        {
            StringBuilder sb = new StringBuilder();
            // FileShare.ReadWrite lets the file be read while another handle still has it open for
            // writing.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                // Builds the result one character at a time until Peek reports the end, so an
                // empty file yields an empty string.
                while (reader.Peek() >= 0)//reads till end of file, peek returns -1 at end of file
                    sb.Append((char)reader.Read());
            }

            return sb.ToString();
        }


        /// <summary>
        /// Empties the folder but keeps the folder itself; a missing path does nothing. Each file
        /// and each subdirectory is deleted on its own, so one failure is skipped and the rest are
        /// still tried.
        /// </summary>
        public static void DeleteFilesInFolder(string path)
        {
            if (!Directory.Exists(path)) return;
            DirectoryInfo directory = new DirectoryInfo(path);
            // Eventuell vorhandene Unterordner mit Inhalt löschen
            foreach (FileInfo file in directory.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (System.Security.SecurityException)
                {
                }
                catch (Exception ex)
                {
                }
            }
            foreach (DirectoryInfo subDirectory in directory.GetDirectories())
            {
                try
                {
                    // true removes the subdirectory together with everything inside it.
                    subDirectory.Delete(true);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
                catch (System.Security.SecurityException)
                {
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Removes the folder and all of its contents. On any listed exception it returns quietly,
        /// and whatever was not yet removed stays on disk.
        /// </summary>
        public static void DeleteFilesAndFolder(string path)
        {
            if (!Directory.Exists(path)) return;
            try
            {
                Directory.Delete(path, true);
            }
            catch (System.IO.IOException)
            {
                // if files are in use
            }
            catch (UnauthorizedAccessException )
            {
            }
            catch (System.Security.SecurityException )
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Values of 1024 KB or less show one decimal in MB (512 → "0.5 MB"), values from 1 MB up
        /// to 1 GB are rounded to whole MB (5000 → 4.88 → "5 MB"), and 1048576 or more switch to GB
        /// (1048576 → "1.0 GB"). Zero or a negative size gives " MB" with no number in front.
        /// </summary>
        public static string GetFileSize(int sizeInKb)
        {
            // en-US fixes "." as the decimal mark and "," as the group separator, whatever the
            // device culture is.
            var cultInfo = new System.Globalization.CultureInfo("en-US");
            string sizeToShow = "";
            string formater = "MB";
            if (sizeInKb > 0)
            {
                float sizeInMB = sizeInKb / 1024.0f;
                if (sizeInMB <= 1)
                {
                    sizeToShow = sizeInMB.ToString("N1", cultInfo);
                }
                else if (sizeInMB >= 1024)
                {
                    formater = "GB";
                    sizeInMB = sizeInMB / 1024.0f;
                    sizeToShow = sizeInMB.ToString("N1", cultInfo);
                }
                else
                {
                    sizeToShow = sizeInMB.ToString("N0", cultInfo);
                }
            }


            return sizeToShow + " " + formater;
        }

        /// <summary>
        /// Creates or overwrites the file. A missing parent folder is not created, so the write is
        /// simply skipped, and no exception reaches the caller.
        /// </summary>
        public static void WriteAllText(string targetFile, string text)
        {
            try
            {
                File.WriteAllText(targetFile, text);
            } 
            catch(PathTooLongException)
            {

            }
            catch(DirectoryNotFoundException)
            {

            }
            catch(IOException)
            {

            } 
            catch(UnauthorizedAccessException)
            {

            }
        }
    }
}
