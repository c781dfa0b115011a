/*
 * Holds the app-wide state shared by the pages: the sign-in values kept in Xamarin.Essentials
 * Preferences and the in-memory progress of the current work order. One lazily created instance is
 * reached through Instance. Login writes the three sign-in values and then asks App to show the
 * steps screen. CompleteStep records the work-order number and moves the step marker. Reset clears
 * the work-order state but leaves the stored sign-in untouched.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyredor
{
    public class AppManager
    {
        private static AppManager singletonInstance;

        public static readonly string LoginPage = "LoginPage";
        public static readonly string StepsPage = "StepsPage";
        public static readonly string NumberPage = "NumberPage";
        public static readonly string PhotosPage = "PhotosPage";
        public static readonly string WorkOrderPage = "WorkOrderPage";

        /// <summary>
        /// Step markers held in currentStep; STEP_NONE is the starting value and the one Reset
        /// restores.
        /// </summary>
        public static readonly string STEP_NONE = "StepNone";
        public static readonly string STEP1 = "Step1";
        public static readonly string STEP2 = "Step2";
        public static readonly string STEP3 = "Step3";

        public string CurrentStep { get { return currentStep; } }
        private string currentStep = STEP_NONE;

        /// <summary>
        /// Starts as an empty list so callers can add photo streams without a null check. Reset
        /// clears this same list, and creates a new one only if the property was set to null.
        /// </summary>
        public List<System.IO.Stream> WorkPhotos { get; set; } = new List<System.IO.Stream>();

        public AppManager()
        {
            
        }

        /// <summary>
        /// Gets the shared AppManager for all of the app to use.
        /// </summary>
        /// <value>The AppManager singleton instance.</value>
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

        public static readonly string INFO_NUMBER_WO = "Number_WO";

        public void Reset()
        {
            currentStep = STEP_NONE;
            WorkOrderNumber = null;
            WorkOrderPhoto = null;
            if (WorkPhotos == null)
            {
                WorkPhotos = new List<System.IO.Stream>();
            }
            else
            {
                WorkPhotos.Clear();
            }
        }

        #region Persistence

        /// <summary>
        /// True when either the e-mail or the name is stored, even if the other values are missing;
        /// Login itself writes only when all three are non-empty.
        /// </summary>
        public bool IsLoggedIn
        {
            get
            {
                return !string.IsNullOrEmpty(Email) || !string.IsNullOrEmpty(UserName);
            }
        }

        public string Email
        {
            get
            {
                return Preferences.Get(Constants.Key_Email, null);
            }
        }

        public string UserName
        {
            get
            {
                return Preferences.Get(Constants.Key_Name, null);
            }
        }

        public string Code
        {
            get
            {
                return Preferences.Get(Constants.Key_Code, null);
            }
        }

        public string WorkOrderNumber { get; set; }

        public System.IO.Stream WorkOrderPhoto { get; set; }

        public bool CompletedAllSteps
        {
            get
            {
                return currentStep.Equals(STEP3);
            }
        }

        /// <summary>
        /// Steps are not checked for order: passing STEP3 directly makes CompletedAllSteps true.
        /// STEP_NONE clears the number but keeps currentStep, an unknown step changes nothing, and
        /// every path returns true. For STEP1, info must hold a string under Key_Number_WO. A
        /// missing key makes the Dictionary indexer throw, and any other value type fails the cast.
        /// </summary>
        public bool CompleteStep(string step, Dictionary<string, object> info)
        {
            if (step.Equals(STEP_NONE))
            {
                WorkOrderNumber = null;
            }
            else if (step.Equals(STEP1))
            {
                WorkOrderNumber = (string)info[Constants.Key_Number_WO];
                
                currentStep = STEP1;
            }
            else if (step.Equals(STEP2))
            {
                currentStep = STEP2;
            }
            else if (step.Equals(STEP3))
            {
                currentStep = STEP3;
            }
            return true;
        }

        /// <summary>
        /// Any empty argument makes this return without storing anything or changing page.
        /// Otherwise all three values are saved before navigating, so IsLoggedIn is already true
        /// when the steps screen is shown.
        /// </summary>
        public void Login(string userName, string email, string code)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(code))
            {
                return;
            }

            Preferences.Set(Constants.Key_Name, userName);
            Preferences.Set(Constants.Key_Email, email);
            Preferences.Set(Constants.Key_Code, code);

            App.ShowPage(AppManager.StepsPage);
        }

        #endregion Persistence

    }
}
