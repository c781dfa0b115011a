/*
 * Holds the Xamarin.Forms colors that pages share; the login page reads them for its background,
 * its field labels and its login button.
 */
using Xamarin.Forms;

namespace Cyredor
{
	static class Colors
    {
        /// <summary>
        /// Components are red, green and blue fractions from 0 to 1.
        /// </summary>
        public static readonly Color BackgroundColor = new Color(0.99, 0.06, 0.11);
        public static readonly Color BackgroundMiddleColor = new Color(0.8789, 0.03515, 0.0625);
        public static readonly Color BackgroundDarkColor = new Color(0.73, 0, 0);

        public static readonly Color ButtonNormal = Color.White;
        /// <summary>
        /// Same components as BackgroundColor, so button text shows the page background color.
        /// </summary>
        public static readonly Color ButtonText = new Color(0.99, 0.06, 0.11);

        public static readonly Color DisabledText = new Color(0.98828, 0.441406, 0.472656);

        public static readonly Color LightText = Color.White;
        public static readonly Color DarkText = Color.Black;
    }
}
