using System;
using System.IO;
using System.Globalization;
using System.IO.Compression;
using System.Threading.Tasks;
using AlbeLix.Models;
using EltaNo.Model.Enums;
using EltaNo.Model.Helper;
using EltaNo.Model.Interfaces;
using EltaNo.Model.Models;
using EltaNo.Model.Remote.Interfaces;
using CytaLin.Commons.Interfaces;

namespace EltaNo.Model
{
    /// <summary>
    /// Class <c>EltaNoManager</c>
    /// Manage Application Updates from remote location.
    /// </summary>
    public class EltaNoManager : IEltaNoManager
    {
        private readonly IRemoteUpdateService _remoteUpdateService;

        private readonly ICytaLin _logger;

        public EltaNoManager(ICytaLin logger, IRemoteUpdateService remoteUpdateService)
        {
            EltaNoGuard.ThrowIfNull(logger, nameof(logger));
            EltaNoGuard.ThrowIfNull(remoteUpdateService, nameof(remoteUpdateService));

            _remoteUpdateService = remoteUpdateService;
            _logger = logger;
        }

        /// <summary>
        /// Runs the synchronous remote check on a pool thread so the caller is not blocked.
        /// </summary>
        public async Task<UpdateCheckResult> CheckForUpdateAsync(AppInformation appInformation, CultureInfo language, bool debug)
        {
            return await Task<UpdateCheckResult>.Factory.StartNew(() => _remoteUpdateService.CheckForUpdate(appInformation, language, debug)).ConfigureAwait(false);
        }

        /// <summary>
        /// Progress events are forwarded as they arrive; only the Finished event triggers
        /// unpacking, and that happens before the caller sees it.
        /// </summary>
        public async Task RetrieveUpdateAsync(AppInformation appInformation, CultureInfo language, bool debug, Action<UpdateDownloadEventData> progressCallback)
        {
            await Task.Factory.StartNew(() => _remoteUpdateService.DownloadUpdate(appInformation, language, debug, data =>
            {
                if (data.UpdateDownloadState == UpdateDownloadState.Finished)
                {
                    UnzipFile(data);
                }
                // The caller gets the Finished event only after unpacking has ended, whether it
                // succeeded or not.
                progressCallback(data);
            })).ConfigureAwait(false);
        }

        /// <summary>
        /// Unpacks a finished .zip download next to itself, checks every entry arrived, and removes
        /// the archive after an error-free extraction.
        /// </summary>
        private void UnzipFile(UpdateDownloadEventData itemData)
        {
            // The check is case-sensitive and ordinal-agnostic only by default culture, so an
            // archive named ".ZIP" is left packed.
            if (!itemData.FileName.EndsWith(".zip"))
            { // Only .zip files need to be unpacked
                return;
            }

            var success = true;
            try
            {
                // ExtractToFile without overwrite throws IOException for an existing file, so
                // leftovers from an earlier run must go before extracting.
                CleanDownloadDirectory(itemData);

                using (var z = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
                { // Extract .zip archive
                    try
                    {
                        foreach (var entry in z.Entries)
                        {
                            var entryName = entry.FullName;

                            // Zip directory entries end with "/"; stripping it turns "lib/" into
                            // "lib" so the path resolves as a folder.
                            if (entryName.EndsWith("/"))
                            { // Create directory
                                entryName = entryName.Substring(0, entryName.Length - 1);
                                Directory.CreateDirectory(GetExtractionPath(itemData.FileDirectory, entryName));
                            }
                            else
                            { // Extract file
                                // An entry whose path escapes the download folder makes
                                // GetExtractionPath throw IOException, which ends the loop and
                                // marks the extraction failed.
                                entry.ExtractToFile(GetExtractionPath(itemData.FileDirectory, entryName));
                            }
                        }
                    }
                    catch (IOException e)
                    {
                        _logger.Error($"Error while extracting update file. Message: {e.Message}");
                        success = false;
                    }
                }

                // Re-reads the archive and compares it with the disk, so partial extraction is
                // caught even without an exception.
                if (!ValidateUnpackedZip(itemData))
                {
                    _logger.Error($"Invalid extraction of download: {itemData.FileName}");

                    CleanDownloadDirectory(itemData);
                    success = false;
                }

                // The archive is kept when extraction threw or left an entry out, leaving it in
                // place for another attempt.
                if (success)
                {
                    File.Delete(itemData.FileDestination);
                }
            }
            catch (Exception e)
            {
                // A damaged, locked or unreadable archive or folder is logged and the archive
                // kept, so the caller still gets the Finished event.
                _logger.Error($"Could not unzip {itemData.FileDestination}");
                _logger.Error(e);
            }
        }

        /// <summary>
        /// Method which iterates over all zip entries and determine if the extraction was valid
        /// </summary>
        /// <param name="itemData">Zip file of an update</param>
        /// <returns>True if the update package was unzipped completely, otherwise false</returns>
        private bool ValidateUnpackedZip(UpdateDownloadEventData itemData)
        {
            // Stops at the first missing directory or file, so one absence makes the whole package
            // invalid.
            bool success = true;
            // Extract .zip archive
            using (var z = ZipFile.Open(itemData.FileDestination, ZipArchiveMode.Read))
            {
                try
                {
                    foreach (var entry in z.Entries)
                    {
                        var entryName = entry.FullName;

                        if (entryName.EndsWith("/"))
                        {
                            // Validation of the directory
                            entryName = entryName.Substring(0, entryName.Length - 1);
                            if (Directory.Exists(GetExtractionPath(itemData.FileDirectory, entryName)))
                            {
                                continue;
                            }
                            success = false;
                            break;
                        }
                        else
                        {
                            // Validation of an extracted file
                            if (File.Exists(GetExtractionPath(itemData.FileDirectory, entryName)))
                            {
                                continue;
                            }
                            success = false;
                            break;
                        }
                    }
                }
                catch (IOException e)
                {
                    _logger.Error($"Error while validating unzipped download. Message: {e.Message}");
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Resolves the target path of a zip entry and ensures it lies within the extraction directory.
        /// </summary>
        private static string GetExtractionPath(string baseDirectory, string entryName)
        {
            // An empty base directory falls back to the process's current directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? Directory.GetCurrentDirectory() : baseDirectory);
            // The trailing separator keeps a sibling like "C:\Data\Download2" from passing a
            // prefix check against "C:\Data\Download".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            // GetFullPath collapses "..", so an entry "../x.dll" resolves outside the base and
            // fails the check below.
            var fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // Comparison ignores case because Windows paths are case-insensitive.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException($"Zip entry is outside of the target directory: {entryName}");
            }

            return fullPath;
        }

        /// <summary>
        /// Before processing any files the possibly not own files have to be removed.
        /// </summary>
        /// <param name="itemData">Processing update package that is the relevant item</param>
        private static void CleanDownloadDirectory(UpdateDownloadEventData itemData)
        {
            // A null item, blank path or missing folder is treated as nothing to clean.
            if (string.IsNullOrWhiteSpace(itemData?.FileDirectory) || !Directory.Exists(itemData.FileDirectory))
            { // Directory is empty or invalid
                return;
            }

            var directory = new DirectoryInfo(itemData.FileDirectory);
            foreach (var file in directory.GetFiles())
            { // Delete additional files
                // The downloaded archive itself is kept; the comparison is exact and
                // case-sensitive, so it relies on both paths being built the same way.
                if (!file.FullName.Equals(itemData.FileDestination))
                {
                    file.Delete();
                }
            }

            foreach (var subDirectory in directory.GetDirectories())
            { // Delete sub-directories including containing files
                // Recursive delete removes every subfolder, including content extracted by earlier
                // updates.
                subDirectory.Delete(true);
            }
        }
    }
}
