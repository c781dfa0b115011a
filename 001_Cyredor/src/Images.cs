/*
 * Names the image files the pages use as image sources, such as the login logo and the enabled and
 * disabled arrow on NumberPage's next button, so each file name is written in one place.
 */
namespace Cyredor
{
    static class Images
    {
        public static readonly string ArrowNormal = "arrow_normal.png";
        public static readonly string ArrowDisabled = "arrow_disabled.png";
        public static readonly string ArrowBack = "arrow_back.png";
        public static readonly string BlackCircle = "black_circle.png";
        public static readonly string CheckMark = "check_mark.png";

        public static readonly string Logout = "usericon.png";

        public static readonly string ThumbsUp = "thumbs_up.png";
        public static readonly string ThumbsDown = "thumbs_down.png";

        public static readonly string CyredorIcon = "splash_icon.png";
    }
}
