/*
 * Scans a barcode with the camera, checks that it holds one to sixteen digits, and asks the user
 * to confirm it. A confirmed code is recorded as step 1 with AppManager, and the app returns to
 * the root page. The scanner view is built in code and added to gContent together with a thin
 * line, and OnAppearing and OnDisappearing start and stop scanning along with the page. Each
 * result pauses analysis; the main-thread handler then either resumes it after a rejected or
 * declined code or leaves the page.
 */
using System;
using System.Collections.Generic;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using System.Linq;

namespace Cyredor {
    public partial class ScanPage : ContentPage {

        /// <summary>
        /// Created in the constructor, so OnAppearing and OnDisappearing can use it without a null
        /// check.
        /// </summary>
        ZXingScannerView zxing;

        public ScanPage() {
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            InitializeComponent();

            this.BackgroundColor = Colors.BackgroundColor;
            this.zxing = new ZXingScannerView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
            this.zxing.OnScanResult += (result) => {
               // Analysis pauses at once, before the main thread runs, so later frames of the same
               // code are not reported while a dialog is open; each path below either resumes it or
               // leaves the page.
               this.zxing.IsAnalyzing = false;
               Device.BeginInvokeOnMainThread(async () => {
                   // For example, "0012345" passes, "12A4" fails on the letter and a 17-digit code
                   // fails on length.
                   bool validated = ScannedBarCodeIsValid(result.Text);
                   // A null text shows as "-" in the message.
                   string errorMessage = "De barcode '" + (result.Text ?? "-") + "' is niet geldig. Scan aub de barcode van de montagebon";
                   if (validated == false) {
                       await DisplayAlert("Ongeldige scan code", errorMessage, "OK");
                       this.zxing.IsAnalyzing = true;
                       return;
                   }
                   // The scanned text is the dialog title; the result is true for "Ja" and false
                   // for "Opnieuw".
                   var confirmed = await DisplayAlert(result.Text, "Is dit correct?", "Ja", "Opnieuw");
                   if (confirmed == true) {
                       var dict = new Dictionary<string, object>();
                       // The scanned text reaches AppManager under the work order number key.
                       dict.Add(Constants.Key_Number_WO, result.Text);

                       AppManager.Instance.CompleteStep(AppManager.STEP1, dict);

                       // PopToRootAsync returns to the first page, skipping any pages pushed in
                       // between.
                       await Navigation.PopToRootAsync();
                   } else {
                       this.zxing.IsAnalyzing = true;
                   }
               });
            };

            // This is a one-unit-high line in the dark background color, centered vertically and
            // added to gContent after the scanner.
            var topLine = new BoxView() {
                BackgroundColor = Colors.BackgroundDarkColor, HeightRequest = 1, VerticalOptions = LayoutOptions.CenterAndExpand
            };

            this.gContent.Children.Add(this.zxing);
            this.gContent.Children.Add(topLine);
        }

        /// <summary>
        /// A code is valid only if it is non-empty, at most 16 characters and all digits.
        /// char.IsDigit accepts any Unicode decimal digit, not only ASCII 0 to 9.
        /// </summary>
        bool ScannedBarCodeIsValid(string scannedCode) {
            // scancode must not be empty
            if (String.IsNullOrEmpty(scannedCode)) {
                return false;
            }
            // the length of the scanned code must not exceed 16 characters
            if (scannedCode.Length > 16) {
                return false;
            }
            // the scanned code should only contain numbers
            return scannedCode.All(char.IsDigit);
        }

        async void BtnBack_Clicked(object sender, EventArgs e) {
            await Navigation.PopAsync();
        }

        protected override void OnAppearing() {
            base.OnAppearing();

            // Scanning runs only while the page is shown and is switched off again in
            // OnDisappearing.
            this.zxing.IsScanning = true;
        }

        protected override void OnDisappearing() {
            this.zxing.IsScanning = false;

            base.OnDisappearing();
        }
    }
}
