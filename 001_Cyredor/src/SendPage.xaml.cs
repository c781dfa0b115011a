/*
 * Shows the outcome of sending: a thumbs-up success screen or a thumbs-down failure screen, chosen
 * by the flag passed to the constructor. SetupUI is public and stores the flag, so an existing
 * page can be switched between the two states. Both the done button and the back button simply pop
 * the page.
 */
using System;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor {
    public partial class SendPage : ContentPage {
        /// <summary>
        /// Set only by SetupUI and read there to choose the image and texts.
        /// </summary>
        bool succeeded;

        public SendPage(bool _succeeded) {
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            InitializeComponent();

            this.BackgroundColor = Colors.BackgroundColor;
            LogoImageView.Source = Images.CyredorIcon;

            SetupUI(_succeeded);
        }

        /// <summary>
        /// When true, it shows the success texts and "NIEUW PROJECT"; when false, it shows a
        /// connection hint and "SLUITEN".
        /// </summary>
        public void SetupUI(bool _succeeded) {
            this.succeeded = _succeeded;

            if (succeeded) {
                this.ThumbsImage.Source = Images.ThumbsUp;
                this.TitleLabel.Text = "Gelukt!";
                this.TextLabel.Text = "Je hebt alle drie de stappen voltooid.\nSluit de app of dien een nieuw project in.";
                this.DoneButton.Text = "NIEUW PROJECT";
            } else {
                this.ThumbsImage.Source = Images.ThumbsDown;
                this.TitleLabel.Text = "Niet gelukt!";
                this.TextLabel.Text = "Wellicht heb je geen internetconnectie?\nProbeer later opnieuw.";
                this.DoneButton.Text = "SLUITEN";
            }
        }

        /// <summary>
        /// Pops the page in both states; only the button label differs.
        /// </summary>
        async void ClickedSubmitButton(object sender, EventArgs e) {
            await Navigation.PopAsync();
        }

        async void BtnBack_Clicked(object sender, EventArgs e) {
            await Navigation.PopAsync();
        }
    }
}
