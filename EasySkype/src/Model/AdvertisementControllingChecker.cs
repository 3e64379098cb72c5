/*
 * Fetches a small remote text file on a thread-pool task and stores its first line that does not
 * start with "#", parsed as an integer, in App.Settings.AdvertisementToShow, saving the settings
 * at once. Any exception raised inside the task, whether from the request or from parsing, is
 * logged and swallowed.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using AbDefault;

namespace EasySkype.Model
{
    public class AdvertisementControllingChecker
    {
        public static async Task DownloadAndCheckAdvertisementControllingFile()
        {
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    using (var response = WebRequest.Create("https://api.vendor.example/adcontrol/easykype_advertisement.txt").GetResponse())
                    using (var stream = response.GetResponseStream())
                    using (var reader = new StreamReader(stream))
                    {
                        string line = "";
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (!line.StartsWith("#"))
                            {
                                // Int32.Parse throws on a non-numeric line, and the catch below
                                // handles it, so nothing is saved in that case.
                                int value = Int32.Parse(line);
                                App.Settings.AdvertisementToShow = value;
                                App.Settings.Save();
                                // Stops after the first value line, so any later lines are
                                // ignored.
                                return;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    AbstractApplication.Log.Error(e);
                }
            });
        }
    }
}
