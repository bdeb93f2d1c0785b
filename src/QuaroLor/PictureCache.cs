/*
 * Keeps downloaded banner files in a banners folder under Unity's temporary cache path. Writes go
 * to a name with a .downloading suffix, in chunks spread over frames, and the file is renamed at
 * the end. GetPathByFilename checks only the final name, so it never reports a half-written file.
 * Init creates the folder that writes need and removes files older than 14 days as well as
 * leftover temporary files.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using System;

namespace QuaroLor
{
    internal static class PictureCache
    {
        private static readonly string CacheFolder = Path.Combine(Application.temporaryCachePath, "banners");
        private const string tempFileSuffix = ".downloading";
        /// <summary>
        /// Largest number of bytes written in one frame: 102400.
        /// </summary>
        private const int MaxBytesPerFrame = 100*1024;
        public static void Init()
        {
            if (!Directory.Exists(CacheFolder))
            {
                Directory.CreateDirectory(CacheFolder);
            }

            ClearOldBanners();
            CleanNotDownloadedFiles();
        }

        //use as coroutine only
        public static IEnumerator PutBytesWithFilename(string filename, byte[] content)
        {
            // Every failure is logged, removes the temporary file where it can and ends the
            // coroutine. Any earlier cached copy of filename stays in place.
            var tempFilename = filename + tempFileSuffix;
            string tempFilePath;
            string path;
            try
            {
                tempFilePath = GetFilePath(tempFilename);
                path = GetFilePath(filename);
            }
            catch (Exception e)
            {
                Debug.LogError("[Banner] Can't save file \"" + filename + "\" to cache: " + e);
                yield break;
            }
            Debug.Log("[Banner] Saving to temporary file \"" + tempFilePath + "\"");
            Stream stream;
            BinaryWriter writer;
            
            try
            {
                stream = File.Open(tempFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                writer = new BinaryWriter(stream);
            } catch (Exception e)
            {
                Debug.LogError("[Banner] Can't create temporary file " + tempFilePath + ": " + e);
                if (File.Exists(tempFilePath))
                {
                    try
                    {
                        File.Delete(tempFilePath);
                    }
                    catch (Exception )
                    {
                        // ignored
                    }
                }
                yield break;
            }
                
            // Write out chunks each frame until done
            for (int idx = 0; idx < content.Length; /* nothing */)
            {
                // Example: 256000 bytes are written as 102400, 102400 and then 51200, one chunk
                // per frame. Empty content skips the loop and leaves an empty file, which is still
                // renamed into place.
                int count = MaxBytesPerFrame;
                if (idx + count > content.Length)
                {
                    count = content.Length - idx;
                }

                try
                {
                    writer.Write(content, idx, count);
                }
                catch (Exception e)
                {
                    Debug.LogError("[Banner] Can't save data to temporary file " + tempFilePath + ": " + e);
                    writer.Close();
                    stream.Dispose();

                    if (File.Exists(tempFilePath))
                    {
                        try
                        {
                            File.Delete(tempFilePath);
                        }
                        catch(Exception )
                        {
                            // ignored
                        }
                    }

                    yield break;
                }

                idx += count;
                yield return null;
            }
            
            writer.Close();
            stream.Dispose();

            RenameFile(tempFilePath, path);

            Debug.Log("[Banner] Data was saved to file \"" + path + "\"");
        }

        /// <summary>
        /// File.Move throws if the target exists, so an older copy is deleted first. Any failure is
        /// swallowed, and the data then stays under the temporary name until
        /// CleanNotDownloadedFiles removes it at the next Init.
        /// </summary>
        private static void RenameFile(string tempFilePath , string path)
        {
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception)
                {
                    // ignored        
                }
            }

            try
            {
                File.Move(tempFilePath, path);
            }
            catch (Exception)
            {
                // ignored       
            }
        }
        
        /// <summary>
        /// Returns null both for a missing file and for a name GetFilePath rejects, so callers
        /// treat either case as not cached.
        /// </summary>
        public static string GetPathByFilename(string filename)
        {
            try
            {
                var path = GetFilePath(filename);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("[Banner] Can't find file \"" + filename + "\" in cache: " + e);
            }

            return null;
        }

        private static string GetFilePath(string filename)
        {
            var filepath = Path.Combine(CacheFolder, filename);
            // On a drive-letter root, forward slashes become backslashes before the containment
            // check.
            if (Path.IsPathRooted(filepath) && Path.GetPathRoot(filepath).Contains(":"))
            {
                filepath = filepath.Replace('/', '\\');
            }

            var folder = Path.GetFullPath(CacheFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Rejects names that resolve outside the cache folder, such as "../x". The trailing
            // separator keeps a sibling folder like banners2 from passing the prefix test.
            if (!Path.GetFullPath(filepath).StartsWith(folder, StringComparison.Ordinal))
            {
                throw new ArgumentException("File name \"" + filename + "\" points outside the cache folder");
            }
            return filepath;
        }

        private static void ClearOldBanners()
        {
            if (!Directory.Exists(CacheFolder))
            {
                return;
            }

            var files = Directory.GetFiles(CacheFolder);
            foreach (var file in files)
            {
                // Files created more than 14 days ago are deleted even if a banner still uses
                // them; the next download pass finds them missing and fetches them again.
                if (DateTime.Now - File.GetCreationTime(file) > TimeSpan.FromDays(14))
                {
                    Debug.Log("[Banner] Deleting old file " + file);
                    File.Delete(file);
                }
            }
        }

        private static void CleanNotDownloadedFiles()
        {
            if (!Directory.Exists(CacheFolder))
            {
                return;
            }

            var files = Directory.GetFiles(CacheFolder);
            foreach (var file in files)
            {
                // Matches the suffix anywhere in the path, not only at the end.
                if (file.Contains(tempFileSuffix))
                {
                    Debug.Log("[Banner] Deleting temporary file " + file);
                    File.Delete(file);
                }
            }
        }
    }
}
