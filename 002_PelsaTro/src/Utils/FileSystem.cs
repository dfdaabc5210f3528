using System;
using System.Collections.Generic;
using System.IO;

namespace DorsaRel.Utils
{
    /// <summary>
    /// Directory helpers. They overwrite existing files and recurse through subfolders.
    /// </summary>
    class FileSystem
    {
        /// <summary>
        /// Empties the folder but keeps the folder itself. A missing folder is not an error, while
        /// an empty path throws.
        /// </summary>
        public static void ClearDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            if (!Directory.Exists(path))
                return;

            var di = new DirectoryInfo(path);

            // Deletion fails on read-only or locked files, which can leave the folder partly
            // cleared.
            foreach (FileInfo file in di.GetFiles())
                file.Delete();

            foreach (DirectoryInfo subDirectory in di.GetDirectories())
                subDirectory.Delete(true);
        }

        /// <summary>
        /// Makes dstPath a copy of srcPath. Existing content is deleted first, so files present
        /// only in the destination are lost.
        /// </summary>
        public static void ReplaceDirectory(string srcPath, string dstPath, bool copySubDirs)
        {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo(srcPath);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + srcPath);
            }

            // Each recursion level clears its own destination subfolder before copying into it.
            if (Directory.Exists(dstPath))
                ClearDirectory(dstPath);

            // To copy files into the destination directory. Create it if necessary.
            Directory.CreateDirectory(dstPath);

            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                string tempPath = Path.Combine(dstPath, file.Name);
                file.CopyTo(tempPath, true);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                var subDirs = dir.GetDirectories();
                foreach (var subdir in subDirs)
                {
                    var tempPath = Path.Combine(dstPath, subdir.Name);
                    ReplaceDirectory(subdir.FullName, tempPath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// Merges srcPath into dstPath, always recursing. Destination files with matching names are
        /// overwritten, and extra files are kept.
        /// </summary>
        public static void CopyFiles(string srcPath, string dstPath)
        {
            // Get the subdirectories for the specified directory.
            var dir = new DirectoryInfo(srcPath);

            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException(
                    "Source directory does not exist or could not be found: "
                    + srcPath);
            }

            if (!Directory.Exists(dstPath))
                Directory.CreateDirectory(dstPath);

            // Get the files in the directory and copy them to the new location.
            var files = dir.GetFiles();
            foreach (var file in files)
            {
                string tempPath = Path.Combine(dstPath, file.Name);
                file.CopyTo(tempPath, true);
            }

            foreach (var subdir in dir.GetDirectories())
            {
                var tempPath = Path.Combine(dstPath, subdir.Name);
                CopyFiles(subdir.FullName, tempPath);
            }
        }
    }
}
