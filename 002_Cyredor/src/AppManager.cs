using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Cyredor
{
    /// <summary>
    /// Holds the state of the job in progress and reads the signed-in user from settings; a single
    /// shared instance is used throughout.
    /// </summary>
    public class AppManager
    {
        // The last step that the user has completed
        string currentStep = STEP_NONE;

        // The current work order nummer
        string workOrderNumber;

        // The amount of photos selected
        int selectedPhotos;

        // Pagetypes
        public static readonly string LoginPage = "LoginPage";
        public static readonly string StepsPage = "StepsPage";
        public static readonly string NumberPage = "NumberPage";
        public static readonly string PhotosPage = "PhotosPage";
        public static readonly string WorkOrderPage = "WorkOrderPage";

        // Steps
        public static readonly string STEP_NONE = "StepNone";
        public static readonly string STEP1 = "Step1";
        public static readonly string STEP2 = "Step2";
        public static readonly string STEP3 = "Step3";

        // Info messages
        public static readonly string INFO_NUMBER_WO = "Number_WO";

        public string CurrentStep
        {
            get
            {
                return currentStep;
            }
        }

        public AppManager()
        {
        }

        static AppManager singletonInstance;
        /// <summary>
        /// Created lazily on first access, with no locking.
        /// </summary>
        public static AppManager Instance
        {
            get
            {
                if (singletonInstance == null)
                {
                    singletonInstance = new AppManager();
                }

                return singletonInstance;
            }
        }

        /// <summary>
        /// Clears the job in progress and the media service's state; the stored user details
        /// remain.
        /// </summary>
        public void Reset()
        {
            currentStep = STEP_NONE;
            workOrderNumber = null;
            selectedPhotos = 0;
            var mediaService = DependencyService.Get<IMediaService>();
            mediaService.Reset();
        }

        public bool IsLoggedIn
        {
            get
            {
                // Either a stored e-mail or a stored name counts as signed in; the code is not
                // checked.
                return !string.IsNullOrEmpty(App.Settings.GetString(Constants.Key_Email)) || !string.IsNullOrEmpty(App.Settings.GetString(Constants.Key_Name));
            }
        }

        // Get the email address of the current user
        public string Email
        {
            get
            {
                return App.Settings.GetString(Constants.Key_Email);
            }
        }

        // Get the name of the current user
        public string UserName
        {
            get
            {
                return App.Settings.GetString(Constants.Key_Name);
            }
        }

        // Get the code of the user
        public string Code
        {
            get
            {
                return App.Settings.GetString(Constants.Key_Code);
            }
        }

        // Get and set the current work order nummer
        public string WorkOrderNumber
        {
            get
            {
                return workOrderNumber;
            }

            set
            {
                workOrderNumber = value;
            }
        }

        /// <summary>
        /// True once the work order photo step or any later step is done.
        /// </summary>
        public bool SelectedWorkOrderPhoto
        {
            get
            {
                return currentStep == STEP2 || currentStep == STEP3;
            }
        }

        // Get and set the amount of photos selected by the user
        public int SelectedPhotos
        {
            get
            {
                return selectedPhotos;
            }

            set
            {
                selectedPhotos = value;
            }
        }

        // Returns true when all steps are completed
        public bool CompletedAllSteps
        {
            get
            {
                return currentStep == STEP3;
            }
        }

        // Completes the given step
        public bool CompleteStep(string step, Dictionary<string, object> info)
        {
            if (step.Equals(AppManager.STEP_NONE))
            {
                WorkOrderNumber = null;
            }
            else if (step.Equals(AppManager.STEP1))
            {
                // Store the work order number
                WorkOrderNumber = (string)info[Constants.Key_Number_WO];

                currentStep = AppManager.STEP1;
            }
            else if (step.Equals(AppManager.STEP2))
            {
                currentStep = AppManager.STEP2;
            }
            else if (step.Equals(AppManager.STEP3))
            {
                currentStep = AppManager.STEP3;
            }

            return true;
        }

        // Login method
        public void Login(string userName, string email, string code)
        {
            // Any empty value stores nothing and stays on the current page.
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(code))
                return;

            // Store the users name, email and code in the settings
            App.Settings.Set(userName, Constants.Key_Name);
            App.Settings.Set(email, Constants.Key_Email);
            App.Settings.Set(code, Constants.Key_Code);

            // Go to the next page
            App.ShowPage(StepsPage, null);
        }
    }
}
