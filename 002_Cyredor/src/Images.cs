/*
 * Lists the image file names that pages assign as Xamarin.Forms image sources.
 */
using Xamarin.Forms;

namespace Cyredor
{
	static class Images
    {
        /// <summary>
        /// NumberPage swaps between ArrowNormal and ArrowDisabled on its Next button, so the image
        /// always matches whether the button is enabled.
        /// </summary>
        public static readonly string ArrowNormal = "arrow_normal.png";
        public static readonly string ArrowDisabled = "arrow_disabled.png";
        public static readonly string ArrowBack = "arrow_back.png";
        public static readonly string BlackCircle = "black_circle.png";
        public static readonly string CheckMark = "check_mark.png";
        public static readonly string Logout = "usericon.png";
        public static readonly string ThumbsUp = "thumbs_up.png";
        public static readonly string ThumbsDown = "thumbs_down.png";
        /// <summary>
        /// Set as the logo on the login page.
        /// </summary>
        public static readonly string CyredorIcon = "splash_icon.png";
    }
}
