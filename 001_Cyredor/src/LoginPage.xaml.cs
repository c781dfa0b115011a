/*
 * Shows the sign-in form for a name, an e-mail address and a code, pre-filled when all three are
 * already stored. SetupUI builds the texts, wires the entry and button handlers, and colours the
 * labels. Each text change recolours its label and reruns validation, which stores its outcome in
 * lastValidationSucceeded. The button handler reads that flag, checks the code, and passes the
 * values to AppManager.Login, which saves them and opens the steps screen.
 */
using System;
using Xamarin.Forms;

namespace Cyredor
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// True only when name, e-mail and code are all stored; the entries are then filled with
        /// the stored values.
        /// </summary>
        private bool isEditMode = false;
        /// <summary>
        /// Result of the latest ValidateAndUpdateButtonState call. The button is never disabled, so
        /// ClickedButton uses this flag to ignore taps on an invalid form.
        /// </summary>
        private bool lastValidationSucceeded = false;

        public LoginPage()
        {
            // Hides the navigation bar when the page sits inside a NavigationPage, and keeps iOS
            // content within the safe area.
            NavigationPage.SetHasNavigationBar(this, false);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            InitializeComponent();
            SetupUI();
        }

        private void SetupUI()
        {
            BackgroundColor = Colors.BackgroundColor;

            LogoImageView.Source = Images.CyredorIcon;

            var name = AppManager.Instance.UserName;
            var email = AppManager.Instance.Email;
            var code = AppManager.Instance.Code;

            NameLabel.Text = Strings.LoginNamePlaceholder;
            EmailLabel.Text = Strings.LoginEmailPlaceholder;
            CodeLabel.Text = Strings.LoginCodePlaceholder;

            var titleFormattedText1 = new FormattedString();
            var titleFormattedText2 = new FormattedString();

            titleFormattedText1.Spans.Add(new Span { Text = "Welkom,", BackgroundColor = Color.Black });
            titleFormattedText2.Spans.Add(new Span { Text = "eerst even invullen", BackgroundColor = Color.Black });

            // Checks all properties for a value, shouldn't necessarily be the case but let's just check for it nonetheless
            isEditMode = !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(code);

            if (isEditMode)
            {
                NameLabel.TextColor = Colors.BackgroundDarkColor;
                EmailLabel.TextColor = Colors.BackgroundDarkColor;
                CodeLabel.TextColor = Colors.BackgroundDarkColor;
            }

            TitleLabel1.FormattedText = titleFormattedText1;
            TitleLabel2.FormattedText = titleFormattedText2;
          
            // TextChanged to check for input to validate so we may activate the button
            NameEntry.TextChanged -= NameChanged;
            // Removing each handler before adding it keeps a single subscription if SetupUI runs
            // again on the same page.
            NameEntry.TextChanged += NameChanged;

            EmailEntry.TextChanged -= EmailChanged;
            EmailEntry.TextChanged += EmailChanged;

            CodeEntry.TextChanged -= CodeChanged;
            CodeEntry.TextChanged += CodeChanged;

            CodeEntry.IsPassword = true;

            // The stored values are assigned after the handlers are attached, so each assignment
            // also runs the matching Changed handler.
            if (isEditMode)
            {
                NameEntry.Text = name;
                EmailEntry.Text = email;
                CodeEntry.Text = code;

                LoginButton.Text = "OPSLAAN";
            }
            else
            {
                LoginButton.Text = "OPSLAAN";
            }

            LoginButton.Clicked -= ClickedButton;
            LoginButton.Clicked += ClickedButton;

            

            // Sets the initial label colours: white over an empty entry and the dark colour once
            // the entry holds text, the same rule the Changed handlers apply.
            if (string.IsNullOrEmpty(NameEntry.Text))
            {
                NameLabel.TextColor = Color.White;
            }
            else
            {
                NameLabel.TextColor = Colors.BackgroundDarkColor;
            }

            if (string.IsNullOrEmpty(EmailEntry.Text))
            {
                EmailLabel.TextColor = Color.White;
            }
            else
            {
                EmailLabel.TextColor = Colors.BackgroundDarkColor;
            }

            if (string.IsNullOrEmpty(CodeEntry.Text))
            {
                CodeLabel.TextColor = Color.White;
            }
            else
            {
                CodeLabel.TextColor = Colors.BackgroundDarkColor;
            }

            // Sets the validation flag and button colours before the user types anything.
            ValidateAndUpdateButtonState();
        }

        void NameChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(NameEntry.Text))
            {
                NameLabel.TextColor = Color.White;
            }
            else
            {
                NameLabel.TextColor = Colors.BackgroundDarkColor;
            }

            ValidateAndUpdateButtonState();
        }

        void EmailChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(EmailEntry.Text))
            {
                EmailLabel.TextColor = Color.White;
            }
            else
            {
                EmailLabel.TextColor = Colors.BackgroundDarkColor;
            }

            ValidateAndUpdateButtonState();
        }

        void CodeChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(CodeEntry.Text))
            {
                CodeLabel.TextColor = Color.White;
            }
            else
            {
                CodeLabel.TextColor = Colors.BackgroundDarkColor;
            }

            ValidateAndUpdateButtonState();
        }

        void ValidateAndUpdateButtonState()
        {
            lastValidationSucceeded = false;

            if (string.IsNullOrEmpty(EmailEntry.Text) || string.IsNullOrEmpty(NameEntry.Text) || string.IsNullOrEmpty(CodeEntry.Text))
            {
                lastValidationSucceeded = false;
            }
            else
            {
                lastValidationSucceeded = Strings.IsValidEmail(EmailEntry.Text);
            }

            if (lastValidationSucceeded)
            {
                LoginButton.TextColor = Colors.BackgroundColor;
                LoginButton.BackgroundColor = Color.White;
            }
            else
            {
                LoginButton.TextColor = Colors.BackgroundColor;
                LoginButton.BackgroundColor = Colors.BackgroundDarkColor;
            }
        }

        /// <summary>
        /// Does nothing unless the last validation passed. A code other than the fixed expected
        /// value shows an alert and stores nothing. Otherwise Login saves the values and shows the
        /// steps screen.
        /// </summary>
        async void ClickedButton(object sender, EventArgs e)
        {
            if (lastValidationSucceeded)
            {
                if (!CodeEntry.Text.Equals("2306"))
                {
                    await DisplayAlert("Code onjuist", "Voer de juiste code in", "OK");
                    return;
                }

                AppManager.Instance.Login(NameEntry.Text, EmailEntry.Text, CodeEntry.Text);

            }
        }
    }
}
