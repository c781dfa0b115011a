/*
 * Scans a barcode with a full-page ZXing view and records it as STEP1 of the flow. Each result
 * pauses analysis, is checked by ScannedBarCodeIsValid and confirmed by the user on the main
 * thread; a confirmed code is stored under Constants.Key_Number_WO and the app returns to the root
 * page. Scanning runs only while the page is visible, switched by OnAppearing and OnDisappearing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Cyredor
{
	public partial class ScanPage : ContentPage
	{
		#region UI Elements
		ZXing.Net.Mobile.Forms.ZXingScannerView zxing;
		#endregion

		public ScanPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

			BackgroundColor = Colors.BackgroundColor;

			// Add ZXing
			zxing = new ZXing.Net.Mobile.Forms.ZXingScannerView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			zxing.OnScanResult += (result) =>
			{
				// Analysis pauses at once, before the main thread runs, so later frames don't raise
				// more alerts. It resumes after an invalid scan or when the user picks "Opnieuw".
				zxing.IsAnalyzing = false;

				// Alerts and navigation are posted to the main thread, since the handler does not
				// assume it runs there.
				Device.BeginInvokeOnMainThread(async () =>
				{
					bool validScanResult = ScannedBarCodeIsValid(result.Text);
					string errorMessage = $"De barcode '{result.Text ?? "-"}' is niet geldig. Scan aub de barcode van de montagebon";

					if (!validScanResult)
					{
						await DisplayAlert("Ongeldige scan code",
										   errorMessage,
										   "OK");
						zxing.IsAnalyzing = true;
						return;
					}

					bool confirmed = await DisplayAlert(result.Text, "Is dit correct?", "Ja", "Opnieuw");
					if (confirmed)
					{
						Dictionary<string, object> data = new Dictionary<string, object>();
						data.Add(Constants.Key_Number_WO, result.Text);
						AppManager.Instance.CompleteStep(AppManager.STEP1, data);

						await Navigation.PopToRootAsync();
					}
					else
					{
						zxing.IsAnalyzing = true;
					}
				});
			};

			// add UI to content grid
			var topLine = new BoxView
			{
				BackgroundColor = Colors.BackgroundDarkColor,
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			gContent.Children.Add(zxing);
			// Added after the scanner, so the line sits on top of the camera view.
			gContent.Children.Add(topLine);
		}

		#region helper functions
		/// <summary>
		/// Accepts only non-empty codes of at most 16 characters that parse as a 32-bit int;
		/// "12345" passes, while "12A45" and "99999999999", which is beyond int range, fail.
		/// </summary>
		bool ScannedBarCodeIsValid(string scannedCode)
		{
			if (string.IsNullOrEmpty(scannedCode))
			{
				return false;
			}

			if (scannedCode.Length > 16)
			{
				return false;
			}

			int scanResult;
			return int.TryParse(scannedCode, out scanResult);
		}
		#endregion

		#region Button callBacks

		async void BtnBack_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}
		#endregion

		#region Overriden functions
		protected override void OnAppearing()
		{
			base.OnAppearing();
			// Scanning starts each time the page appears and is switched off in OnDisappearing, so
			// it does not keep running after the page is left.
			zxing.IsScanning = true;
		}

		protected override void OnDisappearing()
		{
			zxing.IsScanning = false;
			base.OnDisappearing();
		}
		#endregion
	}
}
