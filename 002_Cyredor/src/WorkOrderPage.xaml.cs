/*
 * Shows the second step of the flow and lets the user pick a photo of the work order through
 * IMediaService. The picked count comes back in OnSelectedWorkOrder: -1 shows an error alert,
 * while any positive count marks STEP2 complete with no extra data and returns to the previous
 * page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Cyredor
{
	public partial class WorkOrderPage : ContentPage
	{
		#region UI Elements

		#endregion

		public WorkOrderPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

			BackgroundColor = Colors.BackgroundColor;

			lbStepCount.Text = "2/3";
			lbTitle.Text = "Upload jouw";
			lbTitle2.Text = "werkbon";

			lbStep1Count.Text = "1";
			lbStep1Text.Text = "Maak eerst een foto van jouw werkbon";

			lbStep2Count.Text = "2";
			lbStep2Text.Text = "Heb je een foto van de werkbon? Selecteer deze via de onderstaande knop";

			btnSelectPhoto.Text = "KIES FOTO";
		}

		#region Button callBacks

		async void BtnBack_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}

		void btnSelectPhoto_Clicked(object sender, EventArgs e)
		{
			try
			{
				if (Device.RuntimePlatform == Device.Android)
				{
					// Unsubscribing before subscribing keeps repeated taps from adding a second
					// ImagesPath handler for this page.
					MessagingCenter.Unsubscribe<List<string>>(this, "ImagesPath");
					MessagingCenter.Subscribe<List<string>>(this, "ImagesPath", new Action<List<string>>((paths) =>
					{
						foreach (var item in paths)
						{
						}
					}));
				}

				DependencyService.Get<IMediaService>().OpenGallery(true, OnSelectedWorkOrder);
			}
			catch (Exception)
			{
				// An exception while opening the gallery is routed to the callback as -1, so the
				// error alert is shown.
				OnSelectedWorkOrder(-1);
			}
		}

		async void OnSelectedWorkOrder(int numberOfImages)
		{
			if (numberOfImages == -1)
			{
				await DisplayAlert("Foutje", "Er is iets fout gegaan met het selecteren van de foto. Probeer nogmaals.",
								   "OK");
			}
			else if (numberOfImages > 0)
			{
				AppManager.Instance.CompleteStep(AppManager.STEP2, null);

				try
				{
					// A failing pop is swallowed, so the step stays completed even if navigation
					// throws.
					await Navigation.PopAsync();
				}
				catch { }
			}
		}

		#endregion
	}
}
