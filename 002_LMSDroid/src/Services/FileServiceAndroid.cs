/*
 * Stores downloaded course zip archives in the app's documents folder and unpacks one of them at a
 * time into a Temp subfolder keyed by course id. Archive names passed in are relative to the
 * documents folder. SaveScormPackage writes the archive, and ExtractArchiveToTempFolder wipes Temp
 * and unpacks into Temp/<id>/. GetManifest and SaveInTempDirectory then read and write in that
 * same folder, so extraction must come first, and extracting another course removes the previous
 * course's files.
 */
using System;
using System.IO;
using System.IO.Compression;
using LMS.Constants;
using LMS.Interfaces;
using Stream = System.IO.Stream;
using File = System.IO.File;
using Java.Util.Zip;
using Java.IO;

namespace LMS.Droid.Services
{
    /// <summary>
    /// Класс файлового сервиса для Android.
    /// </summary>
    public class FileServiceAndroid : IFileService
    {
        /// <summary>
        /// The app's documents folder; every archive name and relative path argument is resolved
        /// against it.
        /// </summary>
        private readonly string _personalFolder;
        private readonly string _tempFolderPath;

        /// <summary>
        /// Конструктор. Инициализация полей.
        /// </summary>
        public FileServiceAndroid()
        {
            _personalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            // Ends with a slash, so GetFullTempPath appends the id directly; the other methods add
            // one more slash, and the doubled separator still names the same folder.
            _tempFolderPath = _personalFolder + "/Temp/";
        }

        /// <summary>
        /// Считывает основной файл manifest.
        /// </summary>
        /// <param name="scormId">Id темы.</param>
        /// <returns>Файл manifest.</returns>
        public string GetManifest(int scormId)
        {
            // Reads from the folder that ExtractArchiveToTempFolder filled for this id, and throws
            // if that course is not the one currently extracted.
            return File.ReadAllText($"{_tempFolderPath}/{scormId}/{AppConstants.ManifestFileName}");
        }


        public void RemoveScormPackage(string archiveName)
        {
            string archiveFullPath = $"{_personalFolder}/{archiveName}";

            // A missing archive is ignored, so removing the same archive twice does not throw.
            if (File.Exists(archiveFullPath))
            {
                File.Delete(archiveFullPath);
            }
        }

        public bool CreateDirectory(string path)
        {
            // Nested folders are created in one call. True is returned whether or not the folder
            // existed, and creation failures throw instead of yielding false.
            string fullPath = $"{_personalFolder}/{path}";

            if (!Directory.Exists(fullPath))
            {
                Directory.CreateDirectory(fullPath);
            }

            return true;
        }

        public string SaveInTempDirectory(string content, int scormId)
        {
            // A new GUID per call gives every start page a unique name, so earlier pages are never
            // overwritten. Only the bare file name is returned, relative to
            // GetFullTempPath(scormId).
            string fileName = $"start{Guid.NewGuid()}.html";

            File.WriteAllText($"{_tempFolderPath}/{scormId}/{fileName}", content);

            return fileName;
        }

        /// <summary>
        /// Сохраняет файл .zip.
        /// </summary>
        /// <param name="packageStream">Поток zip файла.</param>
        /// <param name="archiveName">Имя архива.</param>
        /// <returns>Flag.</returns>
        public bool SaveScormPackage(Stream packageStream, string archiveName)
        {
            string filePath = $"{_personalFolder}/{archiveName}";

            int bufferSize = 2048;

            // File.Create overwrites an existing archive of the same name.
            using (FileStream destinationStream = File.Create(filePath))
            {
                // Copies from the stream's current position to its end.
                packageStream.CopyTo(destinationStream, bufferSize);
            }

            // The method takes ownership of the caller's stream and disposes it here.
            packageStream.Dispose();

            return true;
        }
      
        /// <summary>
        /// Returns true on completion; I/O failures throw instead of returning false.
        /// </summary>
        public bool ExtractArchiveToTempFolder(string archivePath, int scormId)
        {
            //remove prev content
            if (Directory.Exists(_tempFolderPath))
                Directory.Delete(_tempFolderPath, true);

            //create temp folders
            Directory.CreateDirectory(_tempFolderPath);
            // For id 42 this is <docs>/Temp/42/, and every entry is written beneath it.
            var folderPath = GetFullTempPath(scormId);
            Directory.CreateDirectory(folderPath);

            // The name is relative to the documents folder, matching where SaveScormPackage stored
            // the archive.
            archivePath = _personalFolder + "/" + archivePath;

            // Java's ZipInputStream walks entries in order, and Read returns only the bytes of the
            // current entry.
            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(archivePath)))
            {
                ZipEntry entry;

                while ((entry = zipStream.NextEntry) != null)
                {
                    // For the entry 'res/img/a.png' the folder is 'res/img' and the file name is
                    // 'a.png'; a directory entry 'res/' gives 'res' and an empty file name.
                    string folderName = Path.GetDirectoryName(entry.Name);
                    string filename = Path.GetFileName(entry.Name);
                    // Create target path for the current entry.
                    folderName = Path.Combine(folderPath, folderName);
                    string entryPath = Path.Combine(folderPath, entry.Name);

                    // Skip entries that would be placed outside the package folder.
                    if (!IsInsideFolder(folderPath, folderName) || !IsInsideFolder(folderPath, entryPath))
                    {
                        continue;
                    }

                    // Create directory with the appropriate name if it doesn't exist.
                    if (folderName.Length > 0) Directory.CreateDirectory(folderName);

                    // If the file name isn't empty (in case it's a directory - names are empty).
                    if (filename != string.Empty)
                    {
                        // Write the content to the file
                        using (FileStream fileStream = File.Create(entryPath))
                        {
                            int bufferSize = 2048;
                            byte[] buffer = new byte[bufferSize];

                            while (true)
                            {
                                // At the end of the current entry Read returns -1, not 0, and the
                                // loop ends because only positive counts are written.
                                var bytesRead = zipStream.Read(buffer, 0, buffer.Length);

                                if (bytesRead > 0)
                                {
                                    fileStream.Write(buffer, 0, bytesRead);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        public string GetFullTempPath(int scormId)
        {
            // For id 7 this gives <docs>/Temp/7/; no separator is added because the temp path
            // already ends with one.
            return $"{_tempFolderPath}{scormId}/";
        }

        /// <summary>
        /// Both paths are fully resolved, so '..' segments collapse before comparing; for example
        /// Temp/7/../8/a.png becomes Temp/8/a.png and is rejected. A trailing separator is added to
        /// both, so Temp/70 is not inside Temp/7 while Temp/7 itself counts as inside. The
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        private static bool IsInsideFolder(string basePath, string targetPath)
        {
            string baseFull = Path.GetFullPath(basePath);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFull += Path.DirectorySeparatorChar;
            }

            string targetFull = Path.GetFullPath(targetPath);
            if (!targetFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                targetFull += Path.DirectorySeparatorChar;
            }

            return targetFull.StartsWith(baseFull, StringComparison.Ordinal);
        }
    }
}
