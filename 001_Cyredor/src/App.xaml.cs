/*
 * Sets up the app's first screen and routes named page requests to Xamarin.Forms navigation. The
 * constructor stores the instance in a static field and creates the shared ApiService. The static
 * ShowPage and PresentLoginPage methods reach the MainPage and the navigation root through that
 * static field. Whether a stored sign-in exists decides the first screen: a NavigationPage rooted
 * at StepsPage, or a bare LoginPage. ShowPage later builds or returns to that root and pushes the
 * step pages on top of it.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor
{
    public partial class App : Application
    {
        /// <summary>
        /// Set once in the constructor; every static member below reads through it, so none of them
        /// may run before App is constructed.
        /// </summary>
        static App mApp;

        Xamarin.Forms.NavigationPage mNavigationPage;

        StepsPage mStepsPage;

        /// <summary>
        /// Static so other code can reach the service without an App reference; each App
        /// construction assigns a new instance.
        /// </summary>
        public static ApiService ApiService;

        WorkOrderPage workOrderPage;

        public WorkOrderPage WorkOrderPage
        {
            get
            {
                return workOrderPage;
            }
            set
            {
                if (value != workOrderPage)
                {
                    workOrderPage = value;
                }
            }
        }

        PhotosPage photosPage;

        public PhotosPage PhotosPage
        {
            get
            {
                return photosPage;
            }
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
            get
            {
                return sendPage;
            }
            set
            {
                if (value != sendPage)
                {
                    sendPage = value;
                }
            }
        }

        public App()
        {
            mApp = this;

            InitializeComponent();

            ApiService = new ApiService();

            // Only show the start or login page based on whether the info is filled in or not.
            if (AppManager.Instance.IsLoggedIn)
            {
                // StepsPage becomes the navigation root; because mNavigationPage is non-null from
                // here on, ShowPage pops back to this root instead of building a new one.
                mStepsPage = new StepsPage();
                mNavigationPage = new NavigationPage(mStepsPage);
                MainPage = mNavigationPage;
            }
            else
            {
                // Login Page
                MainPage = new LoginPage();
            }

        }



        /// <summary>
        /// Presents the login view controller.
        /// </summary>
        public static void PresentLoginPage()
        {
            // The login page gets its own NavigationPage and is shown modally above the current
            // MainPage. The push is not awaited, so the method returns before the page appears.
            var loginPage = new LoginPage();
            var navigationPage = new NavigationPage(loginPage);
            mApp.MainPage.Navigation.PushModalAsync(navigationPage);
        }

        /// <summary>
        /// Dispatches on the AppManager page-name constants, and a name matching none of them does
        /// nothing. Declared async void, so callers cannot await it and navigation may finish after
        /// they return.
        /// </summary>
        public static async void ShowPage(string pageName)
        {
            if (pageName.Equals(AppManager.StepsPage))
            {
                // After a start without a stored sign-in, the first StepsPage request builds the
                // navigation root. Later requests return to it by closing an open modal page,
                // otherwise by popping to the root.
                if (mApp.mNavigationPage == null)
                {
                    mApp.mStepsPage = new StepsPage();
                    mApp.mNavigationPage = new NavigationPage(mApp.mStepsPage);
                    mApp.MainPage = mApp.mNavigationPage;
                }
                else
                {
                    if (mApp.mStepsPage.Navigation.ModalStack.Count > 0)
                    {
                        await mApp.mStepsPage.Navigation.PopModalAsync();
                    }
                    else
                    {
                        await mApp.mNavigationPage.PopToRootAsync();
                    }
                }
            }
            else if (pageName.Equals(AppManager.LoginPage))
            {
                // This branch and the ones below use mStepsPage, which the constructor or the
                // StepsPage branch above sets.
                await mApp.mStepsPage.Navigation.PushModalAsync(new LoginPage());

            }
            else if (pageName.Equals(AppManager.NumberPage))
            {
                // NumberPage, WorkOrderPage and PhotosPage are pushed onto the StepsPage
                // navigation stack, so popping any of them lands back on StepsPage.
                await mApp.mStepsPage.Navigation.PushAsync(new NumberPage());
            }
            else if (pageName.Equals(AppManager.WorkOrderPage))
            {
                await mApp.mStepsPage.Navigation.PushAsync(new WorkOrderPage());
            }
            else if (pageName.Equals(AppManager.PhotosPage))
            {
                await mApp.mStepsPage.Navigation.PushAsync(new PhotosPage());
            }
            
        }
    }
}
