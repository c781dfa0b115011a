/*
 * Collects the work-order number for step one, either by opening ScanPage once camera permission
 * is granted or by typing it in. The entry is filtered as it changes, and the next arrow is
 * enabled only while the entry holds text. Next stores the trimmed number through
 * AppManager.CompleteStep and pops back to the previous page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor
{
    public partial class NumberPage : ContentPage
    {
        public NumberPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            
            InitializeComponent();

            this.BackgroundColor = Colors.BackgroundColor;

            // Prefills a number stored earlier, so revisiting this step shows that number and
            // enables the next arrow.
            eCode.Text = AppManager.Instance.WorkOrderNumber;

            if (string.IsNullOrEmpty(eCode.Text))
            {
                btnNext.IsEnabled = false;
                btnNext.ImageSource = Images.ArrowDisabled;
            }
            else
            {
                btnNext.IsEnabled = true;
                btnNext.ImageSource = Images.ArrowNormal;
            }

            lbStepCount.Text = "1/3";
            lbTitle.Text = "Wat is het nummer van";
            lbTitle2.Text = "jouw werkbon";

            btnStartScan.Text = "START SCAN";
            lbOrText.Text = "OF";
            lbCodeEntryTitle.Text = "Voer het nummer handmatig in";
        }

        async void BtnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void btnStartScan_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Asks for camera permission only when it is not already granted. A refusal shows
                // an alert and ScanPage is not opened.
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (status != PermissionStatus.Granted)
                {
                    var newStatus = await Permissions.RequestAsync<Permissions.Camera>();

                    if (newStatus != PermissionStatus.Granted)
                    {
                        await DisplayAlert("Geen toestemming", "U heeft eerder geen toestemming gegeven om de camera te gebruiken. De app heeft hiervoor toestemming nodig om de scanner te kunnen starten.", "OK");
                        return;
                    }
                }

                await Navigation.PushAsync(new ScanPage());
            }
            catch (Exception)
            {
                // Any exception from the permission calls or the push ends in this generic alert.
                await DisplayAlert("Kan scanner niet openen", "Er is iets misgegaan.", "Ok");
                return;
            }
        }

        void Code_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Empty or whitespace-only text disables the next arrow.
            if (string.IsNullOrWhiteSpace(e.NewTextValue.Trim()))
            {
                btnNext.IsEnabled = false;
                btnNext.ImageSource = Images.ArrowDisabled;

            }
            else
            {
                var allowedCharacters = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
                var removeLastCharacter = false;
                string newText = null;
                try
                {
                    // Only the last character of the current text is checked. For example, typing
                    // '-' after "AB1" gives "AB1-"; '-' is not in the allowed set, so the text is
                    // set back to "AB1". Exceptions from the substring are swallowed and leave the
                    // text unchanged.
                    var lastCharacter = e.NewTextValue.Substring(eCode.Text.Length - 1, 1);
                    if (lastCharacter != null)
                    {
                        if (!allowedCharacters.Contains(lastCharacter))
                        {
                            removeLastCharacter = true;
                            newText = eCode.Text.Substring(0, eCode.Text.Length - 1);
                        }
                    }
                }
                catch { }

                if (removeLastCharacter && newText != null)
                {
                    // Assigning Text raises TextChanged again, so the handler reruns with the
                    // shortened text.
                    eCode.Text = newText;
                }

                btnNext.IsEnabled = true;
                btnNext.ImageSource = Images.ArrowNormal;

                // Caps the number at 16 characters: pasting 20 characters keeps the first 16.
                if (eCode.Text.Length > 16)
                {
                    eCode.Text = eCode.Text.Substring(0, 16);
                }
            }
        }

        async void Next_Clicked(System.Object sender, System.EventArgs e)
        {
            var info = new Dictionary<string, object>();
            // The number is trimmed before storing, so surrounding spaces never reach
            // WorkOrderNumber.
            info.Add(Constants.Key_Number_WO, eCode.Text.Trim());
            AppManager.Instance.CompleteStep(AppManager.STEP1, info);

            await Navigation.PopAsync();
        }
    }
}
