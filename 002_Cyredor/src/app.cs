/*
 * Xamarin.Forms application root that picks the start screen and routes page changes. The
 * constructor stores the instance in a static field, resolves settings, creates the shared
 * ApiService and shows either a NavigationPage rooted at StepsPage or a bare LoginPage, depending
 * on AppManager.Instance.IsLoggedIn. The static PresentLoginPage and ShowPage reach instance state
 * through that field, so they only work after the constructor has run. When the app goes to sleep,
 * the media service is told to pause.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ZXing.Mobile;

namespace Cyredor
{
	public partial class App : Xamarin.Forms.Application
	{
        public static ISettings Settings;
        /// <summary>
        /// Set once in the constructor and stays null until then. Both static navigation methods
        /// read it without a check.
        /// </summary>
        private static App mApp;
        private NavigationPage mNavigationPage;
        /// <summary>
        /// The root of the navigation stack. ShowPage pushes every other page onto this page's
        /// Navigation.
        /// </summary>
        private StepsPage mStepsPage;
        private SendPage mSendPage;

        public static ApiService ApiService;

        WorkOrderPage workOrderPage;
        public WorkOrderPage WorkOrderPage
        {
            get { return workOrderPage; }
            set
            {
                // The field changes only when a different reference is assigned. No change
                // notification is raised.
                if (value != workOrderPage)
                {
                    workOrderPage = value;
                }
            }

        }
        PhotosPage photosPage;
        public PhotosPage PhotosPage
        {
            get { return photosPage; }
            set
            {
                if (value != photosPage)
                {
                    photosPage = value;
                }
            }
        }
        SendPage sendPage;
        public SendPage SendPage
        {
            get { return sendPage; }
            set
            {
                if (value != sendPage)
                {
                    sendPage = value;
                }
            }
        }

        public App ()
		{
            mApp = this;
            Settings = DependencyService.Get<ISettings>();

			InitializeComponent();

            ApiService = new ApiService();

            // A signed-in user starts on the steps screen with AppManager.STEP_NONE as its
            // argument.
            if ( AppManager.Instance.IsLoggedIn)
            {
                mStepsPage = new StepsPage( AppManager.STEP_NONE);
                mNavigationPage = new NavigationPage(mStepsPage);
                MainPage = mNavigationPage;
            }
            else
                MainPage = new LoginPage();

		}

        public static void PresentLoginPage()
        {
            LoginPage loginPage = new LoginPage();
            // The returned task is not awaited, so the method returns before the modal is shown.
            mApp.MainPage.Navigation.PushModalAsync( new NavigationPage( loginPage));
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it and do not see its exceptions.
        /// For example, ShowPage(AppManager.NumberPage) pushes a new NumberPage, and a pageName
        /// that matches no branch does nothing.
        /// </summary>
        public static async void ShowPage(string pageName, string info = null)
        {
            if (pageName.Equals(AppManager.StepsPage))
            {
                // The first request after a start without a sign-in builds the navigation stack and
                // replaces MainPage, and info is used only then. Later requests close an open modal
                // first, or otherwise pop to the root.
                if (mApp.mNavigationPage == null)
                {
                    mApp.mStepsPage = new StepsPage(info);
                    mApp.mNavigationPage = new NavigationPage(mApp.mStepsPage);
                    mApp.MainPage = mApp.mNavigationPage;
                }
                else if (mApp.mStepsPage.Navigation.ModalStack.Count > 0)
                {
                     await mApp.mStepsPage.Navigation.PopModalAsync(true);
                }
                else
                {
                    await mApp.mNavigationPage.PopToRootAsync();
                }
            }
            else
            if (pageName.Equals(AppManager.LoginPage))
            {
                // This branch and the ones below need mStepsPage, which the constructor or the
                // first StepsPage request sets. The login page is shown modally so that the
                // StepsPage branch can close it.
                await mApp.mStepsPage.Navigation.PushModalAsync(new LoginPage());
            }
            else
            if ( pageName.Equals(AppManager.NumberPage))
            {
                // Each request creates a new page instance, so repeated calls stack duplicates.
                await mApp.mStepsPage.Navigation.PushAsync(new NumberPage());
            }
            else
            if ( pageName.Equals(AppManager.WorkOrderPage))
            {
                await mApp.mStepsPage.Navigation.PushAsync(new WorkOrderPage());
            }
            else
            if ( pageName.Equals(AppManager.PhotosPage))
            {
                await mApp.mStepsPage.Navigation.PushAsync(new PhotosPage());
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

		protected override void OnSleep ()
		{
			base.OnSleep ();

			// The pause call runs after the base handler and is resolved through DependencyService
			// on every sleep.
			DependencyService.Get<IMediaService> ().OnPause ();
		}
	}
}
