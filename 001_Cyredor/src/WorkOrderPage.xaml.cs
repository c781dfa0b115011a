/*
 * Lets the user choose the work-order photo, step two of three. On iOS the platform gallery opens
 * and the chosen streams come back through OnPicked; elsewhere storage permission is requested,
 * one photo is picked and scaled on a worker thread. Both paths end in OnSelectedWorkOrder, which
 * stores the stream as the WorkOrderPhoto that ApiService later posts, marks step two done and
 * leaves the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Cyredor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderPage : ContentPage
    {
        public WorkOrderPage()
        {
            // The system navigation bar is hidden; the page's own back button pops it in
            // BtnBack_Clicked.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            InitializeComponent();

            this.BackgroundColor = Colors.BackgroundColor;
            this.lbStepCount.Text = "2/3";
            this.lbTitle.Text = "Upload jouw";
            this.lbTitle2.Text = "werkbon";
            this.lbStep1Count.Text = "1";
            this.lbStep1Text.Text = "Maak eerst een foto van jouw werkbon";
            this.lbStep2Count.Text = "2";
            this.lbStep2Text.Text = "Heb je een foto van de werkbon? Selecteer deze via de onderstaande knop";
            this.btnSelectPhoto.Text = "KIES FOTO";
        }

        async void BtnBack_Clicked(System.Object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }

        async void BtnSelectPhoto_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The button stays disabled while a pick runs; on iOS it is enabled again as soon
                // as OpenGallery returns, since the photo arrives through OnPicked instead.
                this.btnSelectPhoto.IsEnabled = false;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    var service = DependencyService.Get<IMediaService>();
                    // Removing before adding keeps a single subscription of this handler however
                    // often the button is tapped.
                    service.OnPicked -= MediaService_OnPicked;
                    service.OnPicked += MediaService_OnPicked;
                    service.OpenGallery(true);
                }
                else
                {
                    if (!await RequestStoragePermissions())
                    {
                        await this.DisplayAlert("Geen toegang", "De app heeft toegang nodig tot je opslag om foto's te kunnen selecteren.", "OK");
                        this.btnSelectPhoto.IsEnabled = true;

                        return;
                    }

                    var files = await DependencyService.Get<IMediaService>().PickPhoto(false);
                    // A null or empty list means nothing was chosen; the page stays open and the
                    // button is enabled again below.
                    if (files != null)
                    {
                        if (files.Count > 0)
                        {
                            // Scaling runs off the UI thread; an error in it reaches the catch
                            // below and shows the retry alert.
                            Stream result = await Task.Run(() =>
                            {
                                return DependencyService.Get<IMediaService>().ScaleAndRotateImage(files.FirstOrDefault());
                            });
                            OnSelectedWorkOrder(result);
                        }
                    }
                }
            }
            catch (Exception)
            {
                await this.DisplayAlert("Foutje", "Er is iets fout gegaan met het selecteren van de foto. Probeer nogmaals.", "OK");
            }

            this.btnSelectPhoto.IsEnabled = true;
        }

        /// <summary>
        /// Read access is only requested once write access is granted; if write is denied the
        /// result is false without a second prompt.
        /// </summary>
        async Task<bool> RequestStoragePermissions()
        {
            var status = await Permissions.RequestAsync<Permissions.StorageWrite>();
            if (status == PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.StorageRead>();
            }

            return status == PermissionStatus.Granted;
        }

        /// <summary>
        /// Detaches itself first, so a later OnPicked from the shared service no longer reaches
        /// this page; with no streams only the button is re-enabled, otherwise the first stream is
        /// used.
        /// </summary>
        void MediaService_OnPicked(List<Stream> streams)
        {
            var service = DependencyService.Get<IMediaService>();
            service.OnPicked -= MediaService_OnPicked;

            if (streams == null || streams.Count == 0)
            {
                this.btnSelectPhoto.IsEnabled = true;

                return;
            }

            OnSelectedWorkOrder(streams.FirstOrDefault());
        }

        /// <summary>
        /// Any exception here is swallowed, so the page then simply stays open.
        /// </summary>
        async void OnSelectedWorkOrder(Stream file)
        {
            try
            {
                var appManager = AppManager.Instance;

                appManager.WorkOrderPhoto = file;
                appManager.CompleteStep(AppManager.STEP2, null);

                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }
    }
}
