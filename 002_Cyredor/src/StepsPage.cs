/*
 * Shows a three-step checklist whose look and tap behaviour follow
 * AppManager.Instance.CurrentStep: cells unlock one at a time, and tapping a cell pushes the page
 * for that step. Each OnAppearing re-reads the shared AppManager and media-service state, because
 * the step pages change it while this page is hidden. The submit button shows only when
 * CompletedAllSteps is true. Submitting posts the work order, resets AppManager on success and
 * then pushes a SendPage that holds the result.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace Cyredor
{
    public partial class StepsPage : ContentPage
    {
		/// <summary>
		/// Remains DateTime.MinValue until the first accepted logout tap, and is then used to
		/// ignore repeated taps.
		/// </summary>
		DateTime lastPressed;
        public StepsPage(string completedStep)
        {
            // The navigation bar is hidden on the page before its XAML content is loaded.
            NavigationPage.SetHasNavigationBar(this, false);
            this.InitializeComponent();
            this.BackgroundColor = Colors.BackgroundColor;
            this.SetupUI();
            this.UpdateCellAppearance();
        }

        private void SetupUI()
        {
            LogoutIcon.Source = Images.Logout;

            btnSubmit.Text = "STUUR PROJECT";

            this.UpdateCellAppearance();

            // A recognizer is added only when the cell has none yet, so each cell keeps exactly
            // one tap handler.
            if (this.Step1Cell.GestureRecognizers == null || this.Step1Cell.GestureRecognizers.Count == 0)
            {
                this.Step1Cell.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(() =>
                {
                    // Step 1 opens on every CurrentStep value, including STEP_NONE.
                    Navigation.PushAsync(new NumberPage());
                    
                })});
            }

            if (this.Step2Cell.GestureRecognizers == null || this.Step2Cell.GestureRecognizers.Count == 0)
            {
                this.Step2Cell.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // Step 2 opens from STEP1 onward, which matches UpdateCellAppearance
                        // showing its arrow as normal from STEP1; at STEP_NONE the tap does
                        // nothing.
                        if (AppManager.Instance.CurrentStep == AppManager.STEP1 || AppManager.Instance.CurrentStep == AppManager.STEP2 || AppManager.Instance.CurrentStep == AppManager.STEP3)
                        {
                            App application = (App)Application.Current;
                            // A new page replaces the one kept on App, so code elsewhere that
                            // reads application.WorkOrderPage reaches the instance just pushed.
                            application.WorkOrderPage = new WorkOrderPage();
                            Navigation.PushAsync(application.WorkOrderPage);
                        }
                    })
                });
            }

            if (this.Step3Cell.GestureRecognizers == null || this.Step3Cell.GestureRecognizers.Count == 0)
            {
                this.Step3Cell.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // Step 3 opens only at STEP2 or STEP3, the same states in which its arrow
                        // is normal.
                        if (AppManager.Instance.CurrentStep == AppManager.STEP2 || AppManager.Instance.CurrentStep == AppManager.STEP3)
                        {
                            App application = (App)Application.Current;
                            application.PhotosPage = new PhotosPage();
                            Navigation.PushAsync(application.PhotosPage);
                        }
                    })
                });
            }

            this.UpdateTitleTexts();

            DescriptionLabel.Text = Strings.StepsDescription;
            Step1TitleLabel.Text = Strings.Step1Title;
            Step2TitleLabel.Text = Strings.Step2Title;
            Step3TitleLabel.Text = Strings.Step3Title;
        }

        void StepsChanged()
        {
            this.UpdateSubmitButton();
            this.UpdateCellAppearance();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

			// The name label shows at most 28 characters: for example, a 35-character name is cut
			// to its first 28. If the name is null, the label keeps its old text.
			if (AppManager.Instance.UserName != null)
			{
				if (AppManager.Instance.UserName.Length > 28)
				{
					NameLabel.Text = AppManager.Instance.UserName.Substring(0, 28);
				}
				else
				{
					NameLabel.Text = AppManager.Instance.UserName;
				}
			}

            this.Step1SubtitleLabel.Text = AppManager.Instance.WorkOrderNumber == null ? "Geen werkbon nummer" : AppManager.Instance.WorkOrderNumber;
            // Step 1 falls back to a placeholder when no number is set, and step 2 reports only
            // whether a work-order photo was chosen.
            this.Step2SubtitleLabel.Text = AppManager.Instance.SelectedWorkOrderPhoto ? "Foto geselecteerd" : "Geen foto selecteerd";

            this.UpdateTitleTexts();

            // The count is read from the platform media service on each appearance, so photos
            // picked on PhotosPage are counted when the user returns.
            int numberOfPhotos = DependencyService.Get<IMediaService>().GetNumberOfPhotos();
            // The count chooses the wording: 0 gives the "none" text, 1 gives the singular, and
            // any other value, for example 3, gives "3 foto's geselecteerd".
            if (numberOfPhotos == 0)
                this.Step3SubtitleLabel.Text = "Geen foto's geselecteerd";
            else if (numberOfPhotos == 1)
                this.Step3SubtitleLabel.Text = "1 foto geselecteerd";
            else
                this.Step3SubtitleLabel.Text = numberOfPhotos.ToString() + " foto's geselecteerd";

            // The button and cells are refreshed last, after the labels, because CurrentStep and
            // CompletedAllSteps may have changed on a pushed page.
            this.UpdateSubmitButton();
            this.UpdateCellAppearance();
        }

        private void UpdateTitleTexts()
        {
            // Greeting and name sit in two labels, each a single span on a black background.
            var titleFormattedString = new FormattedString();
            titleFormattedString.Spans.Add(new Span { Text = "Welkom, ", BackgroundColor = Color.Black });
            var nameFormattedString = new FormattedString();
            var name = AppManager.Instance.UserName;
			// The title cuts the name at 22 characters, shorter than the 28 used for NameLabel. A
			// null name gives the span text " ".
			if (name != null && name.Length > 22)
			{
				name = name.Substring(0, 22);
			}
            nameFormattedString.Spans.Add(new Span { Text = name + " ", BackgroundColor = Color.Black });

            this.TitleLabel1.FormattedText = titleFormattedString;
            this.TitleLabel2.FormattedText = nameFormattedString;
        }

        private void UpdateSubmitButton()
        {
            // Visibility and enabled state both follow CompletedAllSteps, so a hidden button can
            // never be tapped.
            if (AppManager.Instance.CompletedAllSteps == true)
            {
                this.btnSubmit.IsEnabled = true;
                this.btnSubmit.IsVisible = true;
            }
            else
            {
                this.btnSubmit.IsEnabled = false;
                this.btnSubmit.IsVisible = false;
            }
        }

        private void UpdateCellAppearance() 
        {
            // Only one cell gets the dark background, and that cell is the next step to do. At
            // STEP3 every cell is middle-coloured. A CurrentStep value outside these four cases
            // leaves the look unchanged.
            if (AppManager.Instance.CurrentStep == AppManager.STEP_NONE) 
            {
                Step1Cell.BackgroundColor = Colors.BackgroundDarkColor;
                Step2Cell.BackgroundColor = Colors.BackgroundMiddleColor;
                Step3Cell.BackgroundColor = Colors.BackgroundMiddleColor;

                Step1Arrow.Source = Images.ArrowNormal;
                Step2Arrow.Source = Images.ArrowDisabled;
                Step3Arrow.Source = Images.ArrowDisabled;

                Step1TitleLabel.TextColor = Colors.LightText;
                Step2TitleLabel.TextColor = Colors.DisabledText;
                Step3TitleLabel.TextColor = Colors.DisabledText;

                // At STEP_NONE every subtitle is hidden, so every title is centred alone in its
                // cell.
                this.SetStepLabelIsOnlyLabel(Step1TitleLabel, true);
                this.SetStepLabelIsOnlyLabel(Step2TitleLabel, true);
                this.SetStepLabelIsOnlyLabel(Step3TitleLabel, true);

                Step1SubtitleLabel.IsEnabled = false;
                Step2SubtitleLabel.IsEnabled = false;
                Step3SubtitleLabel.IsEnabled = false;

                Step1SubtitleLabel.IsVisible = false;
                Step2SubtitleLabel.IsVisible = false;
                Step3SubtitleLabel.IsVisible = false;
            }
            else if (AppManager.Instance.CurrentStep == AppManager.STEP1)
            {
                Step1Cell.BackgroundColor = Colors.BackgroundMiddleColor;
                Step2Cell.BackgroundColor = Colors.BackgroundDarkColor;
                Step3Cell.BackgroundColor = Colors.BackgroundMiddleColor;

                Step1Arrow.Source = Images.ArrowNormal;
                Step2Arrow.Source = Images.ArrowNormal;
                Step3Arrow.Source = Images.ArrowDisabled;

                Step1TitleLabel.TextColor = Colors.LightText;
                Step2TitleLabel.TextColor = Colors.LightText;
                Step3TitleLabel.TextColor = Colors.DisabledText;

                // From here on, a title is end-aligned exactly when its subtitle is visible,
                // leaving the subtitle room below it.
                this.SetStepLabelIsOnlyLabel(Step1TitleLabel, false);
                this.SetStepLabelIsOnlyLabel(Step2TitleLabel, true);
                this.SetStepLabelIsOnlyLabel(Step3TitleLabel, true);

                Step1SubtitleLabel.IsEnabled = true;
                Step2SubtitleLabel.IsEnabled = false;
                Step3SubtitleLabel.IsEnabled = false;

                Step1SubtitleLabel.IsVisible = true;
                Step2SubtitleLabel.IsVisible = false;
                Step3SubtitleLabel.IsVisible = false;
            }
            else if (AppManager.Instance.CurrentStep == AppManager.STEP2)
            {
                Step1Cell.BackgroundColor = Colors.BackgroundMiddleColor;
                Step2Cell.BackgroundColor = Colors.BackgroundMiddleColor;
                Step3Cell.BackgroundColor = Colors.BackgroundDarkColor;

                Step1Arrow.Source = Images.ArrowNormal;
                Step2Arrow.Source = Images.ArrowNormal;
                Step3Arrow.Source = Images.ArrowNormal;

                Step1TitleLabel.TextColor = Colors.LightText;
                Step2TitleLabel.TextColor = Colors.LightText;
                Step3TitleLabel.TextColor = Colors.LightText;

                this.SetStepLabelIsOnlyLabel(Step1TitleLabel, false);
                this.SetStepLabelIsOnlyLabel(Step2TitleLabel, false);
                this.SetStepLabelIsOnlyLabel(Step3TitleLabel, true);

                Step1SubtitleLabel.IsEnabled = true;
                Step2SubtitleLabel.IsEnabled = true;
                Step3SubtitleLabel.IsEnabled = false;

                Step1SubtitleLabel.IsVisible = true;
                Step2SubtitleLabel.IsVisible = true;
                Step3SubtitleLabel.IsVisible = false;
            }
            else if (AppManager.Instance.CurrentStep == AppManager.STEP3) 
            {
                Step1Cell.BackgroundColor = Colors.BackgroundMiddleColor;
                Step2Cell.BackgroundColor = Colors.BackgroundMiddleColor;
                Step3Cell.BackgroundColor = Colors.BackgroundMiddleColor;

                Step1Arrow.Source = Images.ArrowNormal;
                Step2Arrow.Source = Images.ArrowNormal;
                Step3Arrow.Source = Images.ArrowNormal;

                Step1TitleLabel.TextColor = Colors.LightText;
                Step2TitleLabel.TextColor = Colors.LightText;
                Step3TitleLabel.TextColor = Colors.LightText;

                Step1SubtitleLabel.IsEnabled = true;
                Step2SubtitleLabel.IsEnabled = true;
                Step3SubtitleLabel.IsEnabled = true;

                this.SetStepLabelIsOnlyLabel(Step1TitleLabel, false);
                this.SetStepLabelIsOnlyLabel(Step2TitleLabel, false);
                this.SetStepLabelIsOnlyLabel(Step3TitleLabel, false);

                Step1SubtitleLabel.IsVisible = true;
                Step2SubtitleLabel.IsVisible = true;
                Step3SubtitleLabel.IsVisible = true;
            }
        }

        private void SetStepLabelIsOnlyLabel(Label label, bool isOnly)
        {
            // When the subtitle is hidden, the title is centred vertically. Otherwise the title
            // sits at the bottom of its slot with an 8-point top margin, above the subtitle.
            if (isOnly)
            {
                label.VerticalTextAlignment = TextAlignment.Center;
                label.VerticalOptions = LayoutOptions.CenterAndExpand;
                label.Margin = new Thickness(16, 0, 16, 0);
            }
            else
            {
                label.VerticalTextAlignment = TextAlignment.End;
                label.VerticalOptions = LayoutOptions.End;
                label.Margin = new Thickness(16, 8, 16, 0);
            }
        }
   
        private async void btnSubmit_Clicked(object sender, EventArgs e)
        {
            // The loading dialog stays up until PostWorkOrder returns a result.
            UserDialogs.Instance.ShowLoading("Verzenden, even geduld...");

            // Android only waits 300 ms before sending; other platforms send at once.
            if (Device.RuntimePlatform == Device.Android)
                await Task.Delay(300);
            // User name, email and work-order number are read from the shared AppManager at the
            // moment of sending.
            bool result = await App.ApiService.PostWorkOrder(AppManager.Instance.UserName, AppManager.Instance.Email, AppManager.Instance.WorkOrderNumber);

            UserDialogs.Instance.HideLoading();

            App application = (App)Application.Current;
            // A SendPage is built for both outcomes, and the result is passed to it.
            application.SendPage = new SendPage(result);

            if (result == true)
            {
                // On success, state is reset and OnAppearing is run by hand so this page shows the
                // empty checklist when the user comes back. On failure the state is kept, so the
                // user can submit again.
                AppManager.Instance.Reset();
                OnAppearing();
            }

            await Navigation.PushAsync(application.SendPage);
        }

		private async void LogoutTapped(object sender, EventArgs e)
		{
			// Taps within 2 seconds of the last accepted one are ignored: a second tap 1.5 s later
			// does nothing, while one 2.5 s later opens the login page again. The MinValue test
			// accepts the very first tap.
			if ((DateTime.Now - lastPressed).TotalSeconds > 2 || lastPressed.Equals(DateTime.MinValue))
			{
				lastPressed = DateTime.Now;
				App.PresentLoginPage();
			}
		}
    }
}
