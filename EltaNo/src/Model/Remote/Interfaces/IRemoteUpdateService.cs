using System;
using System.Globalization;
using AlbeLix.Models;
using EltaNo.Model.Models;

namespace EltaNo.Model.Remote.Interfaces
{
    public interface IRemoteUpdateService
    {
        UpdateCheckResult CheckForUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug);

        void DownloadUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug, Action<UpdateDownloadEventData> downloadCallback);
    }
}
