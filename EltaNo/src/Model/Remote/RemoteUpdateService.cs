/*
 * Queries a remote update endpoint for one product version and turns its JSON reply either into an
 * update-check result or into a resumable installer download. Both public paths build the same
 * request: path "/products/{appId}/programversions/{version}/updates" plus purpose, language,
 * promo tag and an optional debug value, sent through the injected endpoint. A check reads the
 * reply twice: as a dynamic JObject for version and type, and as a typed RemoteDataObject for the
 * URL. A download resolves the URL, restores or writes a state file in the download directory,
 * then hands the item to the overload that relays progress and stop events to the caller's
 * callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Globalization;
using System.IO;
using AlbeLix.Models;
using DraneRia.Core;
using DraneRia.Data;
using CytaLin.Commons.Interfaces;
using EltaNo.Model.Enums;
using EltaNo.Model.Helper;
using EltaNo.Model.Models;
using EltaNo.Model.Remote.Interfaces;
using EltaNo.Model.Remote.Models;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EltaNo.Model.Remote
{
    /// <summary>
    /// Holds no per-request state apart from the last state file name, so every call issues its own
    /// endpoint request.
    /// </summary>
    public class RemoteUpdateService : IRemoteUpdateService
    {
        private readonly IRemoteUpdateEndpoint _remoteUpdateEndpoint;
        private readonly ICytaLin _logger;
        private readonly string _downloadDirectory;

        /// <summary>
        /// Overwritten by each appId-based DownloadUpdate call with the last path segment of the
        /// resolved URL, and set to null when preparing the download throws ArgumentException.
        /// </summary>
        private string _downloadStateFileName;

        /// <summary>
        /// Each argument is checked for null only, so an empty download directory string is
        /// accepted.
        /// </summary>
        public RemoteUpdateService(ICytaLin logger, IRemoteUpdateEndpoint remoteUpdateEndpoint, string downloadDirectory)
        {
            EltaNoGuard.ThrowIfNull(remoteUpdateEndpoint, nameof(remoteUpdateEndpoint));
            EltaNoGuard.ThrowIfNull(logger, nameof(logger));
            EltaNoGuard.ThrowIfNull(downloadDirectory, nameof(downloadDirectory));

            _remoteUpdateEndpoint = remoteUpdateEndpoint;
            _logger = logger;
            _downloadDirectory = downloadDirectory;
        }

        /// <summary>
        /// Unpacks AppInformation into the explicit overload; only appInformation is guarded, so a
        /// null cultureInfo fails later when its Name is read.
        /// </summary>
        public UpdateCheckResult CheckForUpdate(AppInformation appInformation,
            CultureInfo cultureInfo, bool debug)
        {
            EltaNoGuard.ThrowIfNull(appInformation, nameof(appInformation));

            return CheckForUpdate(appInformation.AppId, appInformation.Version, appInformation.Purpose,
                appInformation.PromoTag, cultureInfo, debug);
        }

        /// <summary>
        /// Lowercases the culture name, so "de-DE" is sent as "de-de"; with debug set, the current
        /// tick count is added, so two debug requests never carry the same parameter set.
        /// </summary>
        public UpdateCheckResult CheckForUpdate(int appId, double version, Purpose purpose, string promoTag,
            CultureInfo cultureInfo, bool debug)
        {
            // Formatting with the invariant culture keeps the decimal point, so 1.5 becomes "1.5"
            // even where the current culture would write "1,5".
            var path = $"/products/{appId}/programversions/{version.ToString(CultureInfo.InvariantCulture)}/updates";

            var parameters = new Dictionary<string, string>
            {
                {"purpose", TranslatePurpose(purpose)},
                {"lang", cultureInfo.Name.ToLowerInvariant()},
                {"promo_tag", promoTag}
            };
            if (debug)
            {
                parameters.Add("debug", DateTime.Now.Ticks.ToString());
            }

            var remoteEndpointRequest = new RemoteEndpointRequest(path, parameters);

            var remoteEndpointResponse = _remoteUpdateEndpoint.Request(remoteEndpointRequest);

            return ParseResponseForUpdate(appId, remoteEndpointResponse);
        }

        /// <summary>
        /// Returns null, after logging, both for blank data and for text JObject.Parse rejects,
        /// such as invalid JSON or a top-level array; the caller treats null as "no update".
        /// </summary>
        private dynamic ParseDataToDynamic(int appId, RemoteEndpointResponse remoteEndpointResponse)
        {
            if (string.IsNullOrWhiteSpace(remoteEndpointResponse.Data))
            {
                _logger.Error("No update data provided.");
                return null;
            }

            dynamic jsonDataResponse = null;
            try
            {
                jsonDataResponse = JObject.Parse(remoteEndpointResponse.Data);
                if (jsonDataResponse == null)
                {
                    throw new NullReferenceException();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed creating jsonDataResponse object", ex);
                return null;
            }

            return jsonDataResponse;
        }

        /// <summary>
        /// Starts from a result with IsUpdateAvailable false and returns it on every failed step,
        /// so a caller gets a result object instead of an exception. Only the first entry of
        /// "updates" is checked here, against appId.
        /// </summary>
        private UpdateCheckResult ParseResponseForUpdate(int appId, RemoteEndpointResponse remoteEndpointResponse)
        {
            var updateCheckResult = new UpdateCheckResult
            {
                IsUpdateAvailable = false
            };

            var jsonDataResponse = ParseDataToDynamic(appId, remoteEndpointResponse);
            if (jsonDataResponse == null)
            {
                return updateCheckResult;
            }

            try
            {
                // Dynamic access to a missing "updates" key on a JObject yields null, which the
                // following check turns into the default result.
                var updates = jsonDataResponse.updates;
                if (updates == null || (updates.Count == 0))
                {
                    return updateCheckResult;
                }

                dynamic productUpdate = jsonDataResponse.updates[0];
                if (productUpdate == null)
                {
                    _logger.Error("productUpdate was null.");
                    return updateCheckResult;
                }

                // A null "product" makes this member access throw RuntimeBinderException, which
                // the outer catch logs and turns into the default result.
                if (productUpdate.product.productId != appId)
                {
                    _logger.Error($"ProductId didn't match. Expected: {appId} Got: {productUpdate.product.productId}");
                    return updateCheckResult;
                }

                updateCheckResult.UpdateVersion = productUpdate.version;
                updateCheckResult.IsUpdateAvailable = true;

                // The URL is parsed from a separate typed deserialization, which can pick a later
                // entry with a matching product id, and it may be null while IsUpdateAvailable is
                // already true.
                updateCheckResult.UpdateUri = ParseResponseForUpdateUri(appId, remoteEndpointResponse);

                try
                {
                    // A missing "type" casts to null, and ParseUpdateType then throws on
                    // ToLowerInvariant; both that and an unknown type end in the catch below.
                    updateCheckResult.UpdateType = ParseUpdateType((string) productUpdate.type);
                }
                catch (Exception ex)
                {
                    // Undoes the version and availability set above, but UpdateUri keeps the value
                    // already assigned.
                    updateCheckResult.UpdateVersion = 0;
                    updateCheckResult.IsUpdateAvailable = false;
                    _logger.Error("Could not parse update type.", ex);

                    return updateCheckResult;
                }
            }
            catch (RuntimeBinderException ex)
            {
                _logger.Error("Could not access dynamic property.", ex);
                return updateCheckResult;
            }
            catch (Exception ex)
            {
                _logger.Error("An unknown error occured while parsing.", ex);
                return updateCheckResult;
            }
            return updateCheckResult;
        }

        /// <summary>
        /// Matching is case-insensitive because the input is lowercased first, so
        /// "DownloadUpdateManually" maps to Redirect; any other string throws, which
        /// ParseResponseForUpdate relies on to reject the update.
        /// </summary>
        private UpdateType ParseUpdateType(string type)
        {
            var loweredType = type.ToLowerInvariant();
            switch (loweredType)
            {
                case "downloadupdate":
                    return UpdateType.DirectDownload;
                case "downloadupdatemanually":
                    return UpdateType.Redirect;
                default:
                    throw new InvalidEnumArgumentException("Could not parse enum type. Data: " + type);
            }
        }

        /// <summary>
        /// Sends the enum member name lowercased, which is the form the endpoint receives in the
        /// "purpose" parameter.
        /// </summary>
        private string TranslatePurpose(Purpose purpose)
        {
            return purpose.ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Same unpacking as the CheckForUpdate overload, leading to the request-building
        /// DownloadUpdate.
        /// </summary>
        public void DownloadUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug,
            Action<UpdateDownloadEventData> downloadCallback)
        {
            EltaNoGuard.ThrowIfNull(appInformation, nameof(appInformation));

            DownloadUpdate(appInformation.AppId, appInformation.Version, appInformation.Purpose,
                appInformation.PromoTag, cultureInfo, debug, downloadCallback);
        }

        /// <summary>
        /// Registers the stop handler before starting the download. Every terminal state reports a
        /// fresh event object with progress and size 0 and an empty error message, except Finished,
        /// which reports 100 and 100.
        /// </summary>
        public void DownloadUpdate(IDownloadItem downloadItem, string downloadStateFile, bool debug,
            Action<UpdateDownloadEventData> downloadCallback)
        {
            downloadItem.Stopped += (sender, args) =>
            {
                // Downloading is ignored here because progress arrives through the DownloadAsync
                // callback; any state not listed throws inside the handler, to whoever raises
                // Stopped.
                switch (sender.State.State)
                {
                    case DownloadState.Stopped:
                        _logger.Info("Update download has been stopped. File: " + sender.DownloadData?.FileName);
                        downloadCallback(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,
                            DownloadProgress = 0,
                            DownloadSize = 0,
                            LocalizedErrorMessage = string.Empty,
                            UpdateDownloadState = UpdateDownloadState.Stopped
                        });
                        break;
                    case DownloadState.Error:
                        _logger.Error($"Error while downloading an update. File: " + sender.DownloadData?.FileName);
                        downloadCallback(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,
                            DownloadProgress = 0,
                            DownloadSize = 0,
                            LocalizedErrorMessage = string.Empty,
                            UpdateDownloadState = UpdateDownloadState.Error
                        });
                        break;
                    case DownloadState.Finished:
                        // Removing the state file makes the next download of this URL start
                        // without resume data, which in turn deletes the existing setup file
                        // before downloading again. File.Delete does not throw when the file is
                        // already gone.
                        File.Delete(downloadStateFile);
                        downloadCallback(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,
                            DownloadProgress = 100,
                            DownloadSize = 100,
                            LocalizedErrorMessage = string.Empty,
                            UpdateDownloadState = UpdateDownloadState.Finished
                        });
                        break;
                    case DownloadState.NotReachable:
                        _logger.Error("Download URL is not reachable. File: " + sender.DownloadData?.FileName);
                        downloadCallback(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,
                            DownloadProgress = 0,
                            DownloadSize = 0,
                            LocalizedErrorMessage = string.Empty,
                            UpdateDownloadState = UpdateDownloadState.NotReachable
                        });
                        break;
                    case DownloadState.ChecksumError:
                        _logger.Error("Checksum of downloaded file is not correct. File: " +
                                      sender.DownloadData?.FileName);
                        downloadCallback(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,
                            DownloadProgress = 0,
                            DownloadSize = 0,
                            LocalizedErrorMessage = string.Empty,
                            UpdateDownloadState = UpdateDownloadState.ChecksumError
                        });
                        break;
                    case DownloadState.NotFound:
                        _logger.Error("Could not find the update to be downloaded. File: " +
                                      sender.DownloadData?.FileName);
                        downloadCallback(new UpdateDownloadEventData
                        {
                            FileDestination = sender.DownloadData?.FileDestination,
                            FileDirectory = sender.DownloadData?.FileDirectory,
                            FileName = sender.DownloadData?.FileName,
                            DownloadProgress = 0,
                            DownloadSize = 0,
                            LocalizedErrorMessage = string.Empty,
                            UpdateDownloadState = UpdateDownloadState.NotFound
                        });
                        break;
                    case DownloadState.Downloading:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            };

            // One instance is reused for every progress report, so a callback that keeps the
            // reference sees its values change on later reports.
            var updateDownloadEventData = new UpdateDownloadEventData();
            downloadItem.DownloadAsync((sender, contentSize, downloadedBytes) =>
            {
                // Size and progress are passed as received from the download item, so
                // DownloadProgress here is a byte count, not the 0–100 scale used on Finished.
                updateDownloadEventData.DownloadSize = contentSize;
                updateDownloadEventData.DownloadProgress = downloadedBytes;
                updateDownloadEventData.UpdateDownloadState = UpdateDownloadState.Downloading;

                downloadCallback(updateDownloadEventData);
            });
        }

        /// <summary>
        /// Builds the same request as CheckForUpdate, resolves only the download URL from the
        /// reply, and reports Error through the callback instead of throwing when no usable URL
        /// exists.
        /// </summary>
        public void DownloadUpdate(int appId, double version, Purpose purpose, string promoTag,
            CultureInfo cultureInfo, bool debug, Action<UpdateDownloadEventData> downloadCallback)
        {
            IDownloadItem downloadItem = null;

            var path = $"/products/{appId}/programversions/{version.ToString(CultureInfo.InvariantCulture)}/updates";

            var parameters = new Dictionary<string, string>
            {
                {"purpose", TranslatePurpose(purpose)},
                {"lang", cultureInfo.Name.ToLowerInvariant()},
                {"promo_tag", promoTag}
            };
            if (debug)
            {
                parameters.Add("debug", DateTime.Now.Ticks.ToString());
            }

            var remoteEndpointRequest = new RemoteEndpointRequest(path, parameters);

            var remoteEndpointResponse = _remoteUpdateEndpoint.Request(remoteEndpointRequest);

            var uri = ParseResponseForUpdateUri(appId, remoteEndpointResponse);
            if (uri == null)
            {
                _logger.Error("Received no update url. Aborting update...");
                downloadCallback(new UpdateDownloadEventData
                {
                    UpdateDownloadState = UpdateDownloadState.Error
                });
                return;
            }

            // The state file is named after the URL's last path segment, so a URL path
            // "/files/app_2.1.exe" gives "app_2.1.exe" in the download directory, while the
            // installer itself is saved as "setup.exe".
            _downloadStateFileName = Path.GetFileName(uri.LocalPath);
            var downloadStateFile = Path.Combine(_downloadDirectory, _downloadStateFileName);

            // Only http and https URLs proceed; any other absolute scheme, such as file or ftp,
            // ends with an Error callback.
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                try
                {
                    // The format " 0.00" pads to two decimals with a leading space, so 2.1 is
                    // logged as " 2.10".
                    _logger.Info($"Preparing update. Version: {version.ToString(" 0.00", CultureInfo.InvariantCulture)}, Filename: {_downloadStateFileName}");
                    // Without a state file to resume from, an installer left by an earlier
                    // download goes, so the new download does not continue it.
                    if (!string.IsNullOrWhiteSpace(_downloadStateFileName) && !File.Exists(downloadStateFile))
                    {
                        // The installer name is "setup" plus the URL's extension, so ".exe" gives
                        // "setup.exe", matching the file name given to DownloadItemData below.
                        string toBeDeletedFile = Path.Combine(_downloadDirectory, "setup" + Path.GetExtension(uri.LocalPath));
                        if (File.Exists(toBeDeletedFile))
                        {
                            _logger.Info($"To be downloaded file \"{Path.GetFileName(toBeDeletedFile)}\" already exists. Deleting file now");
                            File.Delete(toBeDeletedFile);
                        }
                    }
                }
                catch (ArgumentException ex)
                {
                    uri = null;
                    _downloadStateFileName = null;
                    _logger.Error("Error while preparing download for automatic update.", ex);
                    downloadCallback(new UpdateDownloadEventData
                    {
                        UpdateDownloadState = UpdateDownloadState.Error
                    });
                    return;
                }
            }
            else
            {
                _logger.Error("Received invalid url. Aborting update...");
                uri = null;
                downloadCallback(new UpdateDownloadEventData
                {
                    UpdateDownloadState = UpdateDownloadState.Error
                });
                return;
            }

            // An existing state file means an earlier download of this same URL file name can be
            // resumed from the saved item.
            if (File.Exists(downloadStateFile))
            {
                try
                {
                    downloadItem = DownloadStateSerializer.Deserialize(downloadStateFile);
                }
                catch (Exception e)
                {
                    // The fallback item is not written back, so the unreadable state file stays
                    // and is tried again on the next call.
                    _logger.Error("Deserializing download state file failed. Creating new one.", e);
                    downloadItem = new DownloadItem(new DownloadItemData(uri, _downloadDirectory,
                        "setup" + Path.GetExtension(uri.LocalPath), true));
                }
            }
            else
            {
                // A new item is saved before it starts, so an interrupted download can be resumed
                // later.
                downloadItem = new DownloadItem(new DownloadItemData(uri, _downloadDirectory,
                    "setup" + Path.GetExtension(uri.LocalPath), true));

                try
                {
                    DownloadStateSerializer.Serialize(downloadItem, downloadStateFile);
                }
                catch (Exception e)
                {
                    // Without a saved state file the download still runs, but a later call cannot
                    // resume it and deletes the partial setup file first.
                    _logger.Error("Failed to serialize downloadItem to file. Will continue anyways.", e);
                }
            }

            // Event wiring and starting the download are shared with callers that already hold a
            // download item.
            DownloadUpdate(downloadItem, downloadStateFile, debug, downloadCallback);
        }

        /// <summary>
        /// Returns null for a missing reply object, no updates, a first entry without product, or a
        /// missing or relative URL.
        /// </summary>
        private Uri ParseResponseForUpdateUri(int appId,
            RemoteEndpointResponse remoteEndpointResponse)
        {
            var remoteDataObject = ParseDataToProductUpdates(remoteEndpointResponse);

            if (remoteDataObject == null)
            {
                return null;
            }

            var updates = remoteDataObject.Updates;

            if (updates == null || (updates.Count == 0))
            {
                return null;
            }
            var productUpdate = updates[0];
            if (productUpdate.Product == null)
            {
                return null;
            }

            // When the first entry is for another product, the loop keeps the last entry whose
            // product id equals appId.
            if (productUpdate.Product.ProductId != appId)
            {
                for (var i = 0; i < updates.Count; i++)
                {
                    if (updates[i]?.Product?.ProductId == appId)
                    {
                        productUpdate = updates[i];
                    }
                }
            }

            if (productUpdate == null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(productUpdate.Url))
            {
                return null;
            }
            // UriKind.Absolute rejects relative paths such as "/files/setup.exe", so only a full
            // URL with a scheme gets through.
            if (!Uri.TryCreate(productUpdate.Url, UriKind.Absolute, out var uri))
            {
                return null;
            }

            return uri;
        }

        /// <summary>
        /// Only JsonException is caught here; the caller treats a null result as no update URL.
        /// </summary>
        private RemoteDataObject ParseDataToProductUpdates(RemoteEndpointResponse remoteEndpointResponse)
        {
            try
            {
                return JsonConvert.DeserializeObject<RemoteDataObject>(remoteEndpointResponse.Data);
            }
            catch (JsonException ex)
            {
                // Malformed data gives no URL, like a response without updates.
                _logger.Error("Could not read the update data.", ex);
                return null;
            }
        }
    }
}
