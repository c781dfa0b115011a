/*
 * Holds app-wide values: a platform check, the API base address and the key names under which user
 * settings are stored.
 */
using Xamarin.Forms;

namespace Cyredor
{
    public static class Constants
    {
        public static bool PlatformIOS
        {
            // Evaluated on each read, so it reflects the platform the app is running on.
            get { return Device.RuntimePlatform == Device.iOS; }
        }

        public static readonly string ApiURL = "https://app.example";

        // Key names in settings
        public static readonly string Key_Name = "Key_Name";
        public static readonly string Key_Email = "Key_Email";
        public static readonly string Key_Code = "Key_Code";
        public static readonly string Key_Number_WO = "Key_Number_WO";
        public static readonly string Key_Number_Photos = "Key_Number_Photos";
    }
}
