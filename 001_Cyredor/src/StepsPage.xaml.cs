/*
 * Shows a three-step screen whose cell colours, arrows, title layout, subtitles and submit button
 * all follow AppManager.Instance.CurrentStep and the data AppManager holds. The constructor wires
 * the tap handlers once through SetupUI. OnAppearing refreshes texts and appearance each time the
 * page comes into view, so changes made on the pushed pages show on return. Tapping a cell pushes
 * NumberPage, WorkOrderPage or PhotosPage; the last two open only when the current step allows it.
 * Submitting posts the user name, email and work-order number, resets the shared state on success,
 * and then pushes a SendPage carrying the result whether or not the post succeeded.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Cyredor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StepsPage : ContentPage
    {
        /// <summary>
        /// Time of the last accepted logout tap. It stays DateTime.MinValue until the first one and
        /// is used to ignore repeat taps within two seconds.
        /// </summary>
        DateTime lastPressed;

        public StepsPage()
        {
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

            // Must run before SetupUI and UpdateCellAppearance, because both use the named XAML
            // elements it creates.
            InitializeComponent();
            BackgroundColor = Colors.BackgroundColor;
            SetupUI();
            UpdateCellAppearance();
        }

        void SetupUI()
        {
            // Add icons
            LogoutIcon.Source = Images.Logout;

            btnSubmit.Text = "STUUR PROJECT";
            UpdateCellAppearance();

            // The count check gives each cell at most one tap recognizer, so running this setup
            // again would not stack handlers that push the same page twice.
            if (Step1Cell.GestureRecognizers == null || Step1Cell.GestureRecognizers.Count <= 0)
            {
                var tapGestureRecognizer = new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        Navigation.PushAsync(new NumberPage());
                    }),
                };
                Step1Cell.GestureRecognizers.Add(tapGestureRecognizer);
            }

            if (Step2Cell.GestureRecognizers == null || Step2Cell.GestureRecognizers.Count <= 0)
            {
                var tapGestureRecognizer = new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // Step 2 opens only once CurrentStep is STEP1, STEP2 or STEP3. With
                        // STEP_NONE the tap does nothing, matching the disabled arrow that
                        // UpdateCellAppearance shows for that state.
                        if (AppManager.Instance.CurrentStep == AppManager.STEP1 ||
                        AppManager.Instance.CurrentStep == AppManager.STEP2 ||
                        AppManager.Instance.CurrentStep == AppManager.STEP3)
                        {
                            var app = (App)Application.Current;
                            // Each tap creates a new WorkOrderPage and stores it on App, replacing
                            // any earlier instance before it is pushed.
                            app.WorkOrderPage = new WorkOrderPage();
                            Navigation.PushAsync(app.WorkOrderPage);
                        }
                    }),
                };
                Step2Cell.GestureRecognizers.Add(tapGestureRecognizer);
            }

            if (Step3Cell.GestureRecognizers == null || Step3Cell.GestureRecognizers.Count <= 0)
            {
                var tapGestureRecognizer = new TapGestureRecognizer()
                {
                    Command = new Command(() =>
                    {
                        // Step 3 needs CurrentStep to be STEP2 or STEP3; with STEP_NONE or STEP1
                        // the tap is ignored.
                        if (AppManager.Instance.CurrentStep == AppManager.STEP2 ||
                        AppManager.Instance.CurrentStep == AppManager.STEP3)
                        {
                            var app = (App)Application.Current;
                            app.PhotosPage = new PhotosPage();
                            Navigation.PushAsync(app.PhotosPage);
                        }
                    }),
                };
                Step3Cell.GestureRecognizers.Add(tapGestureRecognizer);
            }


            UpdateTitleTexts();
            DescriptionLabel.Text = Strings.StepsDescription;
            Step1TitleLabel.Text = Strings.Step1Title;
            Step2TitleLabel.Text = Strings.Step2Title;
            Step3TitleLabel.Text = Strings.Step3Title;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Update names
            if (AppManager.Instance.UserName != null)
            {
                // Names longer than 28 characters keep only their first 28. A 30-character name
                // loses its last two characters.
                if (AppManager.Instance.UserName.Length > 28)
                {
                    NameLabel.Text = AppManager.Instance.UserName.Substring(0, 28);
                }
                else
                {
                    NameLabel.Text = AppManager.Instance.UserName;
                }
            }

            // Update cell subtitles
            Step1SubtitleLabel.Text = AppManager.Instance.WorkOrderNumber == null ? "Geen werkbon nummer" : AppManager.Instance.WorkOrderNumber;
            Step2SubtitleLabel.Text = AppManager.Instance.WorkOrderPhoto == null ? "Geen foto selecteerd" : "Foto geselecteerd";

            UpdateTitleTexts();

            // Picks the singular or plural subtitle: 0 gives the no-photos text, 1 gives the
            // single-photo text, and 3 gives "3 foto's geselecteerd".
            var count = AppManager.Instance.WorkPhotos.Count;
            if (count == 0)
                Step3SubtitleLabel.Text = "Geen foto's geselecteerd";
            else if (count == 1)
                Step3SubtitleLabel.Text = "1 foto geselecteerd";
            else
                Step3SubtitleLabel.Text = count.ToString() + " foto's geselecteerd";

            // Update states
            UpdateSubmitButton();
            // Runs after the subtitle texts are set, and decides from the current step which
            // subtitles are visible and how each title is aligned.
            UpdateCellAppearance();
        }

        /// <summary>
        /// Builds two black-backed formatted strings: a fixed greeting for TitleLabel1 and the user
        /// name for TitleLabel2. The name is cut to 22 characters here, shorter than the
        /// 28-character cut used for NameLabel.
        /// </summary>
        void UpdateTitleTexts()
        {
            // Hello
            
            var titleFormattedString = new FormattedString();
            titleFormattedString.Spans.Add(new Span()
            {
                Text = "Welkom, ",
                BackgroundColor = Color.Black
            });
            
            var nameFormattedString = new FormattedString();
            string nameText = AppManager.Instance.UserName;
            // For a 25-character name, the first 22 characters are kept and a trailing space is
            // appended, so the span text is 23 characters long.
            if (nameText.Length > 22)
            {
                nameText = nameText.Substring(0, 22);
            }
            nameFormattedString.Spans.Add(new Span()
            {
                Text = nameText + " ",
                BackgroundColor = Color.Black
            });

            TitleLabel1.FormattedText = titleFormattedString;
            TitleLabel2.FormattedText = nameFormattedString;
        }

        /// <summary>
        /// The button is both enabled and visible only when CompletedAllSteps is true; otherwise it
        /// is hidden entirely rather than just greyed out.
        /// </summary>
        void UpdateSubmitButton()
        {
            if (AppManager.Instance.CompletedAllSteps)
            {
                btnSubmit.IsEnabled = true;
                btnSubmit.IsVisible = true;
            }
            else
            {
                btnSubmit.IsEnabled = false;
                btnSubmit.IsVisible = false;
            }
        }

        /// <summary>
        /// The darker background marks the next step to do: cell 1 for STEP_NONE, cell 2 for STEP1,
        /// cell 3 for STEP2, and none for STEP3. Steps not yet reachable get the disabled arrow and
        /// text colour. A title is centred alone when its subtitle is hidden and bottom-aligned
        /// when the subtitle shows. Any other CurrentStep value leaves the appearance unchanged.
        /// </summary>
        void UpdateCellAppearance()
        {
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

                SetStepLabelIsOnlyLabel(Step1TitleLabel, true);
                SetStepLabelIsOnlyLabel(Step2TitleLabel, true);
                SetStepLabelIsOnlyLabel(Step3TitleLabel, true);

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

                SetStepLabelIsOnlyLabel(Step1TitleLabel, false);
                SetStepLabelIsOnlyLabel(Step2TitleLabel, true);
                SetStepLabelIsOnlyLabel(Step3TitleLabel, true);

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

                SetStepLabelIsOnlyLabel(Step1TitleLabel, false);
                SetStepLabelIsOnlyLabel(Step2TitleLabel, false);
                SetStepLabelIsOnlyLabel(Step3TitleLabel, true);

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

                SetStepLabelIsOnlyLabel(Step1TitleLabel, false);
                SetStepLabelIsOnlyLabel(Step2TitleLabel, false);
                SetStepLabelIsOnlyLabel(Step3TitleLabel, false);

                Step1SubtitleLabel.IsVisible = true;
                Step2SubtitleLabel.IsVisible = true;
                Step3SubtitleLabel.IsVisible = true;
            }
        }

        /// <summary>
        /// With isOnly true, the label is centred vertically with 16-unit side margins. Otherwise
        /// it is aligned to the bottom with an extra 8-unit top margin; this is the form used while
        /// the step's subtitle is visible.
        /// </summary>
        void SetStepLabelIsOnlyLabel(Label label, bool isOnly)
        {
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

        /// <summary>
        /// Shows a blocking loader, posts the work order, and hides the loader before building the
        /// result page.
        /// </summary>
        async void BtnSubmit_Clicked(object sender, System.EventArgs e)
        {
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Verzenden, even geduld...");

            // On Android, waits 300 ms after showing the loader before the request starts.
            if (Device.RuntimePlatform == Device.Android)
            {
                await System.Threading.Tasks.Task.Delay(300);
            }

            var result = await App.ApiService.PostWorkOrder(
                AppManager.Instance.UserName,
                AppManager.Instance.Email,
                AppManager.Instance.WorkOrderNumber);

            // Hide loader
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            var app = (App)Application.Current;
            // The SendPage is built from the post result before any reset. On failure the shared
            // state is left as it was, so the step data remains on return.
            app.SendPage = new SendPage(result);

            // Reset if succeeded
            if (result)
            {
                AppManager.Instance.Reset();
                // Calls OnAppearing directly to redraw labels, the submit button and the cells
                // from the reset state, because this page does not reappear before SendPage is
                // pushed.
                OnAppearing();
            }

            await Navigation.PushAsync(app.SendPage);
        }

        void LogoutTapped (object sender, EventArgs e)
        {
            // A tap is accepted when more than two seconds have passed since the last accepted
            // tap, or when none has been accepted yet. With taps at 0 s, 1.5 s and 2.5 s, the
            // second is ignored and the third opens the login page again.
            if ((DateTime.Now - lastPressed).TotalSeconds > 2 ||
                lastPressed.Equals(DateTime.MinValue))
            {
                lastPressed = DateTime.Now;
                App.PresentLoginPage();
            }
        }

    }
}
