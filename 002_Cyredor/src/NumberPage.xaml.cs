/*
 * Lets the user supply a work order number, either by opening the scanner page or by typing it.
 * The entry starts with the number already held by AppManager. The Next button is enabled only
 * while the entry has text. Each edit is filtered and the text is limited in length. Next stores
 * the trimmed number as step 1 through AppManager.CompleteStep and goes back to the previous page.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor
{
    public partial class NumberPage : ContentPage
    {
        public NumberPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            this.BackgroundColor = Colors.BackgroundColor;

            // Returning to this page shows the number stored earlier, or an empty entry if none
            // was stored.
            eCode.Text = AppManager.Instance.WorkOrderNumber;

            // The button's image follows its enabled state.
            if (string.IsNullOrEmpty(eCode.Text))
            {
                btnNext.IsEnabled = false;
                btnNext.Image = Images.ArrowDisabled;
            }
            else
            {
                btnNext.IsEnabled = true;
                btnNext.Image = Images.ArrowNormal;
            }

            lbStepCount.Text = "1/3";
            lbTitle.Text = "Wat is het nummer van";
            lbTitle2.Text = "jouw werkbon";
            btnStartScan.Text = "START SCAN";
            lbOrText.Text = "OF";
            lbCodeEntryTitle.Text = "Voer het nummer handmatig in";
        }

        async void BtnBack_Clicked(object sender, EventArgs e)
        {
            // Goes back without storing the entry.
            await Navigation.PopAsync();
        }

        async void btnStartScan_Clicked(object sender, EventArgs e)
        {

            try
            {
                // The permission check applies only on iOS. An exception from this check or from
                // opening the scanner is caught below and reported in an alert.
                if (Device.RuntimePlatform == Device.iOS && DependencyService.Get<IMediaService>().CameraAccessDenied())
                {
                    await DisplayAlert("Geen toestemming", "U heeft eerder geen toestemming gegeven om de camera te gebruiken. De app heeft hiervoor toestemming nodig om de scanner te kunnen starten. U kunt alsnog toestemming geven door naar de Instellingen app te gaan vanuit het home scherm, te klikken op Cyredor en de Camera aan te zetten.", "OK");
                    return;
                }

                await Navigation.PushAsync(new ScanPage());
            }
            catch (Exception)
            {                
                await DisplayAlert("Kan scanner niet openen", "Er is iets misgegaan.", "Ok");

            }
        }

        // Code text field text changed
        void Code_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that is empty or only whitespace disables Next.
            if (string.IsNullOrWhiteSpace(e.NewTextValue.Trim()))
            {
                btnNext.IsEnabled = false;
                btnNext.Image = Images.ArrowDisabled;
            }
            else
            {
                // Only ASCII digits and letters are accepted.
                var allowedCharacters = @"0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
                bool removeLastCharacter = false;
                string newText = null;

                try
                {
                    // The character at index eCode.Text.Length - 1 is the last one typed. For
                    // example, "AB-" gives "-", which is not allowed, so newText is "AB". Any
                    // exception from this substring is swallowed by the empty catch.
                    string lastCharacter = e.NewTextValue.Substring(eCode.Text.Length - 1, 1);
                    if (lastCharacter != null && !allowedCharacters.Contains(lastCharacter))
                    {
                        removeLastCharacter = true;
                        newText = eCode.Text.Substring(0, eCode.Text.Length - 1);
                    }

                }
                catch { }

                // Assigning Text raises TextChanged again, so this handler runs a second time with
                // the shortened value.
                if (removeLastCharacter && newText != null)
                    eCode.Text = newText;


                btnNext.IsEnabled = true;
                btnNext.Image = Images.ArrowNormal;

                // Text longer than 16 characters is cut to its first 16, and this assignment also
                // calls the handler again.
                if (eCode.Text.Length > 16)
                {
                    eCode.Text = eCode.Text.Substring(0, 16);

                }
            }
        }

        /// <summary>
        /// CompleteStep with STEP1 sets WorkOrderNumber and marks step 1 as done; PopAsync then
        /// returns to the page that opened this one.
        /// </summary>
        async void Next_Clicked(object sender, EventArgs e)
        {
            // Store the work order number
            var info = new Dictionary<string, object>();
            info.Add(Constants.Key_Number_WO, eCode.Text.Trim());
            AppManager.Instance.CompleteStep(AppManager.STEP1, info);

            await Navigation.PopAsync();
        }
    }
}
