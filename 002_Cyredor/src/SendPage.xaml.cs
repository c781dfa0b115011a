/*
 * Shows the outcome of sending: SetupUI switches the image, texts and button label between a
 * success and a failure variant, and both buttons pop back to the previous page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor
{
	public partial class SendPage : ContentPage
	{
		#region UI Elements
		/// <summary>
		/// Holds the outcome from the last SetupUI call; since SetupUI is public, the shown outcome
		/// can be switched after construction.
		/// </summary>
		bool succeeded;
		#endregion

		public SendPage(bool _succeeded)
		{
			InitializeComponent();

			NavigationPage.SetHasNavigationBar(this, false);

			BackgroundColor = Colors.BackgroundColor;

			LogoImageView.Source = Images.CyredorIcon;

			SetupUI(_succeeded);
		}

		public void SetupUI(bool _succeeded)
		{
			succeeded = _succeeded;

			if (succeeded)
			{
				ThumbsImage.Source = Images.ThumbsUp;

				TitleLabel.Text = "Gelukt!";
				TextLabel.Text = "Je hebt alle drie de stappen voltooid.\nSluit de app of dien een nieuw project in.";
				DoneButton.Text = "NIEUW PROJECT";
			}
			else
			{
				ThumbsImage.Source = Images.ThumbsDown;
				TitleLabel.Text = "Niet gelukt!";
				TextLabel.Text = "Wellicht heb je geen internetconnectie?\nProbeer later opnieuw.";
				DoneButton.Text = "SLUITEN";
			}
		}

		#region Button callbacks
		async void ClickedSubmitButton(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}

		async void BtnBack_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}
		#endregion
	}
}
