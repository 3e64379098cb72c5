using System;
using System.Globalization;
using System.Threading.Tasks;
using AlbeLix.Models;
using EltaNo.Model.Models;

namespace EltaNo.Model.Interfaces
{
    public interface IEltaNoManager
    {
        Task<UpdateCheckResult> CheckForUpdateAsync(AppInformation appInformation, CultureInfo language, bool debug);

        Task RetrieveUpdateAsync(AppInformation appInformation, CultureInfo language, bool debug, Action<UpdateDownloadEventData> progressCallback);
    }
}
