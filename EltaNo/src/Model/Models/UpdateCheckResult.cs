using System;
using EltaNo.Model.Enums;

namespace EltaNo.Model.Models
{
    public class UpdateCheckResult
    {
        public bool IsUpdateAvailable { get; set; }

        public double UpdateVersion { get; set; }

        public Uri UpdateUri { get; set; }

        public UpdateType UpdateType { get; set; }
    }
}
