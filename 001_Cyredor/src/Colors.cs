using Xamarin.Forms;

namespace Cyredor
{
    static class Colors
    {
        /// <summary>
        /// Components are 0–1 fractions rather than bytes; 0.99 × 255 ≈ 252.
        /// </summary>
        public static readonly Color BackgroundColor = new Color(0.99, 0.06, 0.11);

        public static readonly Color BackgroundMiddleColor = new Color(0.8789, 0.03515, 0.0625);

        public static readonly Color BackgroundDarkColor = new Color(0.73, 0, 0);

        /// <summary>
        /// LoginPage uses BackgroundColor as the text on a white button, so these reds should
        /// change together.
        /// </summary>
        public static readonly Color ButtonNormal = Color.White;
        public static readonly Color ButtonText = new Color(0.99, 0.06, 0.11);  // RGB 252, 16, 29 converted to 0-1 range

        // RGB numbers are taken from styleguide "RGB 252/113/121" converted to 0-1 range (252/113/121)
        public static readonly Color DisabledText = new Color(0.98828, 0.441406, 0.472656);

        // RGB numbers are taken from styleguide "RGB 255/255/255"
        public static readonly Color LightText = Color.White;

        // RGB numbers are taken from styleguide "RGB 000/000/000"
        public static readonly Color DarkText = Color.Black;
    }
}
