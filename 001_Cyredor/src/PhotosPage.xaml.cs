/*
 * Lets the user pick up to ten work photos and hands them to AppManager as step 3. On iOS, picking
 * is event-driven: the page subscribes to the media service's OnPicked event and opens the
 * gallery, and the handler unsubscribes itself before passing the streams on. On other platforms
 * the page asks for storage write and then read permission, awaits the picker, and scales each
 * file on a background thread behind a loading dialog. Both paths end in OnSelectedPhotos, which
 * rejects more than ten streams; otherwise it stores them, completes step 3 and pops the page.
 */
using Acr.UserDialogs;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor {
    public partial class PhotosPage : ContentPage {

        public PhotosPage() {
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            InitializeComponent();

            this.BackgroundColor = Colors.BackgroundColor;
            this.lbStepCount.Text = "3/3";
            this.lbTitle.Text = "Maak foto's van";
            this.lbTitle2.Text = "jouw werk";
            this.lbStep1Count.Text = "1";
            this.lbStep1Text.Text = "Maak eerst (maximaal 10) foto's van jouw werkzaamheden";
            this.lbStep2Count.Text = "2";
            this.lbStep2Text.Text = "Heb je de foto's gemaakt? Selecteer deze via de onderstaande knop";
            this.btnSelectPhoto.Text = "KIES FOTO'S";
        }

        async void BtnBack_Clicked(object sender, EventArgs e) {
            await Navigation.PopAsync();
        }

        async void BtnSelectPhoto_Clicked(object sender, EventArgs e) {
            try {
                // Disabled so a second tap cannot start another pick while one is running; the
                // finally block turns it back on.
                btnSelectPhoto.IsEnabled = false;

                if (Device.RuntimePlatform == Device.iOS) {
                    // Register the handler which will be triggered when the picking process is complete.
                    var mediaService = DependencyService.Get<IMediaService>();
                    // Removing before adding leaves a single subscription even after repeated
                    // taps, because removing a handler that was never added does nothing.
                    mediaService.OnPicked -= MediaService_OnPicked;
                    mediaService.OnPicked += MediaService_OnPicked;

                    // Results come through the OnPicked handler registered above, not from this
                    // call, so the finally block runs as soon as this call returns.
                    mediaService.OpenGallery(false, 1200f);
                } else { 
                    if (await RequestStoragePermissions() == false) {
                        await DisplayAlert("Geen toegang", "De app heeft toegang nodig tot je opslag om foto's te kunnen selecteren.", "OK");
                        btnSelectPhoto.IsEnabled = true;
                        return;
                    }

                    // A null or empty result means nothing was picked, and the page stays as it
                    // is.
                    var files = await DependencyService.Get<IMediaService>().PickPhoto(true);
                    if (files != null && files.Count > 0) {
                        UserDialogs.Instance.ShowLoading("Foto's verwerken...");

                        // Scaling runs on a pool thread so the loading dialog stays responsive.
                        // ToList forces every image to be processed inside Task.Run rather than
                        // lazily later.
                        var streams = await Task.Run(() => {
                            return files.Select(x => DependencyService.Get<IMediaService>().ScaleAndRotateImage(x, 1200f)).ToList();
                        });

                        // If scaling throws, this line is skipped and the catch below hides the
                        // loading dialog.
                        UserDialogs.Instance.HideLoading();

                        this.OnSelectedPhotos(streams);
                    }
                }
            } catch (Exception) {
                // This is also called when no loading dialog was shown, for example when a failure
                // comes before picking.
                UserDialogs.Instance.HideLoading();
                await DisplayAlert("Foutje", "Er is iets fout gegaan met het selecteren van de foto's. Probeer nogmaals.", "OK");
            } finally {
                btnSelectPhoto.IsEnabled = true;
            }
        }

        async Task<bool> RequestStoragePermissions() {
            // Read permission is requested only after write is granted. A denied write status is
            // returned as it is, so the result is true only when both are Granted.
            var status = await Permissions.RequestAsync<Permissions.StorageWrite>();
            if (status == PermissionStatus.Granted) {
                status = await Permissions.RequestAsync<Permissions.StorageRead>();
            }

            return status == PermissionStatus.Granted;
        }

        void MediaService_OnPicked(List<Stream> streams) {
            var mediaService = DependencyService.Get<IMediaService>();
            // Unsubscribing first means this handler runs once per OpenGallery call.
            mediaService.OnPicked -= MediaService_OnPicked;

            // Nothing was picked, so the button is re-enabled and nothing is stored.
            if(streams == null || streams.Count == 0) {
                btnSelectPhoto.IsEnabled = true;
                return;
            }

            OnSelectedPhotos(streams);
        }

        async void OnSelectedPhotos(List<Stream> streams) {
            try {
                // A selection of ten passes, while eleven or more is rejected as a whole. Nothing
                // is stored in that case, and the user must pick again.
                if(streams.Count > 10) {
                    await DisplayAlert("Selecteren mislukt", "U heeft meer dan 10 foto's geselecteerd, dat is meer dan het maximum van 10 foto's. Probeer nogmaals en kies maximaal 10 foto's", "OK");
                    return;
                }

                AppManager.Instance.WorkPhotos = streams;

                // Step 3 carries no extra data, unlike ScanPage, which passes a dictionary to
                // CompleteStep.
                AppManager.Instance.CompleteStep(AppManager.STEP3, null);

                await Navigation.PopAsync();
            } catch (Exception){
            }
        }
    }
}
