/*
 * Starts Skype calls by opening skype: URIs through InternetHelper. MainViewModel catches a
 * Win32Exception from these calls and treats it as Skype being absent.
 */
using System.Diagnostics;
using AlbeLix.Helper;
using AbDefault;

namespace EasySkype.Model
{
    public static class SkypeHelper
    {
        public static void PerformTestCall()
        {
            // Calls the echo123 account to check the connection.
            InternetHelper.OpenUrl("skype:echo123?call");
        }

        public static void PerformCall(string skypeUsername)
        {
            InternetHelper.OpenUrl("skype:" + skypeUsername + "?call");
        }
    }
}
