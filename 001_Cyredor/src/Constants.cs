using System;
using Xamarin.Forms;

namespace Cyredor
{
    public static class Constants
    {
        // Using some static Device calls straight in the bindings doesn't work, 
        // needs this class to work around it. 
        // (See https://forums.xamarin.com/discussion/31127/exception-device-getruntimeplatform)
        public static bool PlatformIOS
        {
            // Evaluated on every read, so bindings get the platform at run time.
            get { return Device.RuntimePlatform == Device.iOS; }
        }

        public static readonly String ApiURL = Environment.GetEnvironmentVariable("API_URL") ?? "https://api.example";

        //important for setting and getting userdefaults
        public static readonly String Key_Name = "Key_Name";
        /// <summary>
        /// Changing a key's value leaves earlier saved values unread, so a signed-in technician
        /// would appear logged out.
        /// </summary>
        public static readonly String Key_Email = "Key_Email";
        public static readonly String Key_Code = "Key_Code";

        /// <summary>
        /// Used as the dictionary key for the info passed to AppManager.CompleteStep, not as a
        /// stored preference.
        /// </summary>
        public static readonly String Key_Number_WO = "Key_Number_WO";
        public static readonly String Key_Number_Photos = "Key_Number_Photos";
    }
}
