/*
 * Shows the third step of the flow and lets the user pick photos of the work through
 * IMediaService. The gallery reports back to OnSelectedPhotos with a count: -1 shows an error,
 * more than 10 is refused, and 1 to 10 marks STEP3 complete with the count before returning to the
 * previous page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Cyredor
{
	public partial class PhotosPage : ContentPage
	{
		#region UI Elements

		#endregion

		public PhotosPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

			BackgroundColor = Colors.BackgroundColor;

			lbStepCount.Text = "3/3";
			lbTitle.Text = "Maak foto's van";
			lbTitle2.Text = "jouw werk";

			lbStep1Count.Text = "1";
			lbStep1Text.Text = "Maak eerst (maximaal 10) foto's van jouw werkzaamheden";

			lbStep2Count.Text = "2";
			lbStep2Text.Text = "Heb je de foto's gemaakt? Selecteer deze via de onderstaande knop";

			btnSelectPhoto.Text = "KIES FOTO'S";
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
					// Unsubscribing first keeps repeated taps from stacking a second ImagesPath
					// handler on this page.
					MessagingCenter.Unsubscribe<List<string>>(this, "ImagesPath");
					MessagingCenter.Subscribe<List<string>>(this, "ImagesPath", new Action<List<string>>((paths) =>
					{
						foreach (var item in paths)
						{
						}
					}));
				}

				DependencyService.Get<IMediaService>().OpenGallery(false, OnSelectedPhotos);
			}
			catch (Exception)
			{
				// An exception while opening the gallery is reported through the same callback as
				// -1, so the user sees the error alert.
				OnSelectedPhotos(-1);
			}
		}

		/// <summary>
		/// A count of 0 shows nothing and leaves the step open.
		/// </summary>
		async void OnSelectedPhotos(int numberOfImages)
		{
			if (numberOfImages == -1)
			{
				await DisplayAlert("Foutje", "Er is iets fout gegaan met het selecteren van de foto's. Probeer nogmaals.",
								   "OK");
			}
			else if (numberOfImages > 0)
			{
				// Eleven or more photos are refused and the step stays open, so the user must pick
				// again.
				if (numberOfImages > 10)
				{
					await DisplayAlert("Selecteren mislukt",
					                   "U heeft meer dan 10 foto's geselecteerd, dat is meer dan het maximum van 10 foto's. Probeer nogmaals en kies maximaal 10 foto's",
					                   "OK");
					return;
				}

				Dictionary<string, object> data = new Dictionary<string, object>();
				// Later steps can read the photo count from the step data under this key.
				data.Add(Constants.Key_Number_Photos, numberOfImages);
				AppManager.Instance.CompleteStep(AppManager.STEP3, data);

				await Navigation.PopAsync();
			}
		}

		#endregion
	}
}
