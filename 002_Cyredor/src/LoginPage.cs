/*
 * Drives the login form where the user enters name, email and code. The constructor builds the UI,
 * fills the entries with any stored values and wires the TextChanged and Clicked handlers. Each
 * text change recolors that field's label and runs validation again. Validation stores its result
 * in a field, and the button handler reads that field. A valid click with the expected code hands
 * the values to AppManager.Login, which saves them and opens the steps page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// True only when a stored name, email and code are all non-empty. This is stricter than
        /// AppManager.IsLoggedIn, which is satisfied by an email or a name alone.
        /// </summary>
        bool isEditMode;
        /// <summary>
        /// Written by ValidateAndUpdateButtonState; ClickedButton reads it instead of checking the
        /// entries again.
        /// </summary>
        bool lastValidationSucceeded;

        public LoginPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // SetupUI must run after this call, because it uses the controls that this call
            // creates.
            InitializeComponent();

            SetupUI();
        }

        void SetupUI()
        {
            // Set background color
            this.BackgroundColor = Colors.BackgroundColor;

            // Set image source
            LogoImageView.Source = Images.CyredorIcon;

            // These come from App.Settings through AppManager, so they are null or empty until
            // Login has stored them.
            var currentName = AppManager.Instance.UserName;
            var currentEmail = AppManager.Instance.Email;
            var currentCode = AppManager.Instance.Code;

            // Set placeholder texts
            NameLabel.Text = Strings.LoginNamePlaceholder;
            EmailLabel.Text = Strings.LoginEmailPlaceholder;
            CodeLabel.Text = Strings.LoginCodePlaceholder;

            // Format texts and colors
            var titleFormattedText1 = new FormattedString();
            var titleFormattedText2 = new FormattedString();

            titleFormattedText1.Spans.Add(new Span { Text = "Welkom,", BackgroundColor = Color.Black });
            titleFormattedText2.Spans.Add(new Span { Text = "eerst even invullen", BackgroundColor = Color.Black });

            // Needs all three stored values, so a partly filled store is not treated as edit mode.
            isEditMode = !string.IsNullOrEmpty(currentName) && !string.IsNullOrEmpty(currentEmail) && !string.IsNullOrEmpty(currentCode);

            if (isEditMode)
            {
                NameLabel.TextColor = Colors.BackgroundDarkColor;
                EmailLabel.TextColor = Colors.BackgroundDarkColor;
                CodeLabel.TextColor = Colors.BackgroundDarkColor;
            }

            // Set title texts
            TitleLabel1.FormattedText = titleFormattedText1;
            TitleLabel2.FormattedText = titleFormattedText2;

            // Set event handlers
            NameEntry.TextChanged -= NameChanged;
            NameEntry.TextChanged += NameChanged;

            EmailEntry.TextChanged -= EmailChanged;
            EmailEntry.TextChanged += EmailChanged;

            CodeEntry.TextChanged -= CodeChanged;
            CodeEntry.TextChanged += CodeChanged;

            CodeEntry.IsPassword = true;

            // Set button text and event handlers
            if (isEditMode)
            {
                // Set current values
                NameEntry.Text = currentName;
                EmailEntry.Text = currentEmail;
                CodeEntry.Text = currentCode;

                LoginButton.Text = "OPSLAAN";
            }
            else
            {
                LoginButton.Text = "OPSLAAN";
            }

            LoginButton.Clicked -= ClickedButton;
            LoginButton.Clicked += ClickedButton;

            // Reset colors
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

            // Run validation
            ValidateAndUpdateButtonState();
        }

        /// <summary>
        /// A label is white while its entry is empty and dark once the entry has text. EmailChanged
        /// and CodeChanged follow the same pattern for their own fields.
        /// </summary>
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

        /// <summary>
        /// Input is valid when all three entries are non-empty and the email passes
        /// Strings.IsValidEmail. Only the button's background changes with the result; the button
        /// can still be clicked, so ClickedButton relies on lastValidationSucceeded.
        /// </summary>
        void ValidateAndUpdateButtonState()
        {
            // Cleared first, so the flag never keeps an older success while the checks run.
            lastValidationSucceeded = false;
            var valid = false;

            if (string.IsNullOrEmpty(EmailEntry.Text) || string.IsNullOrEmpty(NameEntry.Text) || string.IsNullOrEmpty(CodeEntry.Text))
            {
                valid = false;
            }
            else
            {
                valid = Strings.IsValidEmail(EmailEntry.Text);
            }

            lastValidationSucceeded = valid;

            if (valid)
            {
                // All input is valid 
                LoginButton.TextColor = Colors.BackgroundColor;
                LoginButton.BackgroundColor = Color.White;
            }
            else
            {
                // Not all input is valid 
                LoginButton.TextColor = Colors.BackgroundColor;
                LoginButton.BackgroundColor = Colors.BackgroundDarkColor;
            }
        }

        /// <summary>
        /// A click does nothing when the last validation failed. Otherwise the code must equal a
        /// fixed value. If it does not, an alert is shown and nothing is stored. If it does, Login
        /// saves the three values and shows StepsPage.
        /// </summary>
        async void ClickedButton(object sender, EventArgs e)
        {
            if (lastValidationSucceeded)
            {
                // CodeEntry.Text is not null here because validation succeeds only when the code
                // is non-empty.
                if (!CodeEntry.Text.Equals("2306"))
                {
                    await DisplayAlert("Code onjuist", "Voer de juiste code in", "OK");
                    return;
                }

                // Login
                AppManager.Instance.Login(NameEntry.Text, EmailEntry.Text, CodeEntry.Text);
            }
        }
    }
}
