using System;
using System.IO;
using Photomatix.Misc;

namespace Photomatix.Utils
{
    /// <summary>
    /// File name helpers. Paths are split at both '\' and '/', since the code writes Windows
    /// paths and runs on Mono too. An image that has no file yet has a null name, which reads as
    /// an empty path.
    /// </summary>
    public static class FileUtils
    {
        private static readonly char[] Separators = { '\\', '/' };

        /// <summary>The folder part of the path, with its trailing separator; empty when there is none.</summary>
        public static string GetFilePath(string path)
        {
            if (path == null) return string.Empty;
            return path.Substring(0, path.LastIndexOfAny(Separators) + 1);
        }

        /// <summary>The file name, without its folder.</summary>
        public static string GetFileOnly(string path)
        {
            if (path == null) return string.Empty;
            return path.Substring(path.LastIndexOfAny(Separators) + 1);
        }

        /// <summary>The extension, without its dot; empty when there is none.</summary>
        public static string GetFileExtension(string path)
        {
            string name = GetFileOnly(path);
            int dot = name.LastIndexOf('.');
            return dot < 0 ? string.Empty : name.Substring(dot + 1);
        }

        /// <summary>The file name without its extension, after its folder when keepPath is set.</summary>
        public static string GetFileWithoutExt(string path, bool keepPath)
        {
            string name = GetFileOnly(path);
            int dot = name.LastIndexOf('.');
            if (dot >= 0) name = name.Substring(0, dot);
            return keepPath ? GetFilePath(path) + name : name;
        }

        public static string GetFileWithoutExt(string path)
        {
            return GetFileWithoutExt(path, false);
        }

        /// <summary>As GetFileWithoutExt, but only an image extension is taken off.</summary>
        public static string GetFileWithoutImageExt(string path, bool keepPath)
        {
            return IsImageFile(path) ? GetFileWithoutExt(path, keepPath) : keepPath ? path : GetFileOnly(path);
        }

        /// <summary>The name of the folder that holds the file.</summary>
        public static string GetImmediateFolderName(string path)
        {
            return GetFileOnly(GetFilePath(path).TrimEnd(Separators));
        }

        /// <summary>The file name with the suffix put before its extension; null stays null.</summary>
        public static string AddSuffixToImage(string fileName, string suffix)
        {
            if (fileName == null) return null;
            int dot = fileName.LastIndexOf('.');
            if (dot <= fileName.LastIndexOfAny(Separators)) return fileName + suffix;
            return fileName.Substring(0, dot) + suffix + fileName.Substring(dot);
        }

        /// <summary>A file whose extension is one of the image formats the library reads.</summary>
        public static bool IsImageFile(string path)
        {
            string ext = GetFileExtension(path).ToLowerInvariant();
            foreach (string[] list in new[] { PhotomatixConstants.JpegExtensions, PhotomatixConstants.TiffExtensions,
                PhotomatixConstants.PsdExtensions, PhotomatixConstants.HdrExtensions, PhotomatixConstants.ExrExtensions,
                PhotomatixConstants.RawExtensions })
                if (Array.IndexOf(list, ext) >= 0) return true;
            return false;
        }

        /// <summary>Deletes the file if it is there; a file that can't be deleted is left.</summary>
        public static void DeleteFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName)) File.Delete(fileName);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        /// <summary>Deletes a temporary file, or a temporary folder with what it holds.</summary>
        public static void CleanTempFile(string fileOrFolder)
        {
            if (fileOrFolder == null) return;
            try
            {
                if (Directory.Exists(fileOrFolder))
                    Directory.Delete(fileOrFolder, true);
                else
                    DeleteFile(fileOrFolder);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        public static void CleanTempFiles(string[] filesOrFolders)
        {
            CleanTempFiles(filesOrFolders, false);
        }

        /// <summary>Deletes the temporary files, and also unregisters them from RegistryAccess when asked.</summary>
        public static void CleanTempFiles(string[] filesOrFolders, bool unregister)
        {
            foreach (string f in filesOrFolders)
            {
                CleanTempFile(f);
                if (unregister) RegistryAccess.RemoveTemporaryFile(f);
            }
        }
    }
}
