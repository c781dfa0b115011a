using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Cyredor.Tests
{
    /// <summary>The app's jobs, through its own pages on the phone stand-in.</summary>
    public class JobTests : PhoneTest
    {
        [Fact]
        public void StartShowsLoginWithoutAStoredSignInAndStepsWithOne()
        {
            // Without a stored sign-in the first page is LoginPage. With one, the main page is a
            // NavigationPage whose current page is StepsPage, and the trailing spaces after
            // "Welkom," and "Jan" belong to the printed label text.
            Assert.StartsWith("== LoginPage\n", Start().Screen);

            StoreSignIn("Jan");
            var phone = Start();
            Assert.IsType<NavigationPage>(phone.App.MainPage);
            Assert.StartsWith("== StepsPage\nNameLabel: Jan\nTitleLabel1: Welkom, \nTitleLabel2: Jan \n", phone.Screen);
            // ShowPage goes through Run so that it executes on the main thread, and the screen is
            // read only after the app has settled.
            phone.Run(() => App.ShowPage(AppManager.NumberPage));
            Assert.StartsWith("== NumberPage\n", phone.Screen);
        }

        [Fact]
        public void LoginLabelsAndButtonColoursFollowTheInput()
        {
            // Here the code is still empty and the email lacks a dot after the @. A filled entry's
            // label turns dark and an empty one's stays white, while the button stays dark.
            var phone = Start("type NameEntry Jan", "type EmailEntry jan@example");
            var button = View<Button>(phone, "LoginButton");
            Assert.Equal(Colors.BackgroundDarkColor, View<Label>(phone, "NameLabel").TextColor);
            Assert.Equal(Color.White, View<Label>(phone, "CodeLabel").TextColor);
            Assert.Equal(Colors.BackgroundDarkColor, button.BackgroundColor);

            Do(phone, "type CodeEntry 1111", "type EmailEntry jan@example.com");
            Assert.Equal(Color.White, button.BackgroundColor);
            Assert.Equal(Colors.BackgroundColor, button.TextColor);

            // "type NameEntry " splits into the name NameEntry and an empty text, so the entry is
            // cleared. Its label turns white again and the button dark.
            Do(phone, "type NameEntry ");
            Assert.Equal(Color.White, View<Label>(phone, "NameLabel").TextColor);
            Assert.Equal(Colors.BackgroundDarkColor, button.BackgroundColor);
        }

        [Fact]
        public void LoginTapDoesNothingWhileAFieldIsEmptyOrTheEmailInvalidAndAWrongCodeStoresNothing()
        {
            // A tap with the email "jan@example" shows no alert, and neither does one with the
            // code cleared, so both count as incomplete input.
            var phone = Start("type NameEntry Jan", "type EmailEntry jan@example", "type CodeEntry 1111", "tap LoginButton");
            Assert.DoesNotContain("alert:", phone.Screen);
            Do(phone, "type EmailEntry jan@example.com", "type CodeEntry ", "tap LoginButton");
            Assert.DoesNotContain("alert:", phone.Screen);

            // Only a complete form reaches the code check. The code 1111 is refused and nothing is
            // stored.
            Do(phone, "type CodeEntry 1111", "tap LoginButton");
            Assert.Contains("alert: Code onjuist | Voer de juiste code in | [OK]\n", phone.Screen);
            Do(phone, "answer OK");
            Assert.StartsWith("== LoginPage\n", phone.Screen);
            Assert.False(AppManager.Instance.IsLoggedIn);
        }

        [Fact]
        public void LoginStoresTheDetailsAndShowsTheSteps()
        {
            var phone = Start();
            // Login is called directly rather than through the page. An empty email leaves the
            // user signed out on LoginPage.
            phone.Run(() => AppManager.Instance.Login("Jan", "", "1234"));
            Assert.False(AppManager.Instance.IsLoggedIn);
            Assert.StartsWith("== LoginPage\n", phone.Screen);

            phone.Run(() => AppManager.Instance.Login("Jan", "jan@example.com", "1234"));
            Assert.Equal(new[] { "Jan", "jan@example.com", "1234" }, new[] { AppManager.Instance.UserName, AppManager.Instance.Email, AppManager.Instance.Code });
            Assert.StartsWith("== StepsPage\nNameLabel: Jan\n", phone.Screen);
        }

        [Fact]
        public void StepsCutTheNameAndFollowTheCurrentStep()
        {
            StoreSignIn("Johannes Theodorus van den Berg");
            // The name has 31 characters. NameLabel shows its first 28, and TitleLabel2 its first
            // 22 plus a space. Taps on steps 2 and 3 do nothing before step 1 is done.
            var phone = Start("tap Step2Cell", "tap Step3Cell");
            Assert.StartsWith("== StepsPage\nNameLabel: Johannes Theodorus van den B\nTitleLabel1: Welkom, \nTitleLabel2: Johannes Theodorus van \n", phone.Screen);
            Assert.DoesNotContain("SubtitleLabel", phone.Screen);
            Assert.Equal(Colors.BackgroundDarkColor, View<Grid>(phone, "Step1Cell").BackgroundColor);
            Assert.Equal(Images.ArrowDisabled, ((FileImageSource)View<Image>(phone, "Step2Arrow").Source).File);

            // Step 1 is completed with the number 4711, yet a tap on step 3 still stays on
            // StepsPage because step 2 is open. Step 2's cell and arrow now look active, and there
            // is no submit button yet.
            Do(phone, "tap Step1Cell", "type eCode 4711", "tap btnNext", "tap Step3Cell");
            Assert.StartsWith("== StepsPage\n", phone.Screen);
            Assert.Contains("Step1SubtitleLabel: 4711\n", phone.Screen);
            Assert.DoesNotContain("Step2SubtitleLabel", phone.Screen);
            Assert.Equal(Colors.BackgroundDarkColor, View<Grid>(phone, "Step2Cell").BackgroundColor);
            Assert.Equal(Images.ArrowNormal, ((FileImageSource)View<Image>(phone, "Step2Arrow").Source).File);
            Assert.DoesNotContain("btnSubmit", phone.Screen);

            Do(phone, "tap Step2Cell");
            Assert.StartsWith("== WorkOrderPage\n", phone.Screen);
        }

        [Fact]
        public void NumberByHandKeepsLettersAndDigitsAndCompletesStep1()
        {
            StoreSignIn("Jan");
            // "type eCode  " types a single space, which is not enough to enable btnNext.
            var phone = Start("tap Step1Cell", "type eCode  ");
            Assert.False(View<Button>(phone, "btnNext").IsEnabled);

            // The entry keeps 16 of the 20 digits typed. Then " A-b.1" is shown as " Ab1",
            // dropping the hyphen and the dot.
            Do(phone, "type eCode 12345678901234567890");
            Assert.Contains("eCode: 1234567890123456\n", phone.Screen);
            Do(phone, "type eCode  A-b.1");
            Assert.Contains("eCode:  Ab1\n", phone.Screen);
            Assert.True(View<Button>(phone, "btnNext").IsEnabled);

            // The stored number is "Ab1", without the leading space the entry still shows.
            Do(phone, "tap btnNext");
            Assert.Equal("Ab1", AppManager.Instance.WorkOrderNumber);
            Assert.Equal(AppManager.STEP1, AppManager.Instance.CurrentStep);
            Assert.StartsWith("== StepsPage\n", phone.Screen);
        }

        [Fact]
        public void ScanWithTheCameraRefusedShowsNoPermission()
        {
            StoreSignIn("Jan");
            // deny comes before the scan tap, so the camera permission is answered Denied and the
            // page stays on NumberPage.
            var phone = Start("tap Step1Cell", "deny", "tap btnStartScan");
            Assert.Contains("alert: Geen toestemming |", phone.Screen);
            Assert.StartsWith("== NumberPage\n", phone.Screen);
        }

        [Fact]
        public void ScanRefusesAnInvalidCodeAndCompletesStep1WithAConfirmedOne()
        {
            StoreSignIn("Jan");
            var phone = Start("tap Step1Cell", "tap btnStartScan", "scan 12-34");
            Assert.Contains("alert: Ongeldige scan code | De barcode '12-34' is niet geldig.", phone.Screen);
            // The camera reads the code on three frames, yet only one alert line appears.
            Assert.Single(phone.Screen.Split('\n'), line => line.StartsWith("alert:"));
            Do(phone, "answer OK", "scan 12345678901234567");
            Assert.Contains("alert: Ongeldige scan code |", phone.Screen);

            // A valid code asks for confirmation. "Opnieuw" stores nothing, and "Ja" stores the
            // code and returns to StepsPage.
            Do(phone, "answer OK", "scan 0012345");
            Assert.Contains("alert: 0012345 | Is dit correct? | [Ja] [Opnieuw]\n", phone.Screen);
            Do(phone, "answer Opnieuw");
            Assert.Null(AppManager.Instance.WorkOrderNumber);

            Do(phone, "scan 0012345", "answer Ja");
            Assert.Equal("0012345", AppManager.Instance.WorkOrderNumber);
            Assert.StartsWith("== StepsPage\n", phone.Screen);
            Assert.Contains("Step1SubtitleLabel: 0012345\n", phone.Screen);
        }

        [Fact]
        public void PhotosWithStorageRefusedShowNoAccess()
        {
            StoreSignIn("Jan");
            // Storage is denied before step 2 opens, so the pick of a 100-byte file is never taken
            // and the app shows "Geen toegang".
            var phone = Start("tap Step1Cell", "type eCode 4711", "tap btnNext", "deny", "tap Step2Cell", Pick(100), "tap btnSelectPhoto");
            Assert.Contains("alert: Geen toegang |", phone.Screen);

            Do(phone, "answer OK", "tap imgBack");
            // Step 2 is completed directly on the main thread, with a null photo, so that step 3
            // can be reached without picking a work-order photo.
            phone.Run(() => AppManager.Instance.CompleteStep(AppManager.STEP2, null));
            Do(phone, "tap Step3Cell", "tap btnSelectPhoto");
            Assert.StartsWith("== PhotosPage\n", phone.Screen);
            Assert.Contains("alert: Geen toegang |", phone.Screen);
            Assert.Empty(AppManager.Instance.WorkPhotos);
        }

        [Fact]
        public void WorkOrderPhotoIsKeptAfterACancelledPickAndCompletesStep2()
        {
            StoreSignIn("Jan");
            // No pick is queued, so the gallery returns null as a cancel and the page keeps no
            // photo.
            var phone = Start("tap Step1Cell", "type eCode 4711", "tap btnNext", "tap Step2Cell", "tap btnSelectPhoto");
            Assert.StartsWith("== WorkOrderPage\n", phone.Screen);
            Assert.Null(AppManager.Instance.WorkOrderPhoto);

            Do(phone, Pick(100), "tap btnSelectPhoto");
            Assert.Equal(100, AppManager.Instance.WorkOrderPhoto.Length);
            Assert.Equal(AppManager.STEP2, AppManager.Instance.CurrentStep);
            Assert.Contains("Step2SubtitleLabel: Foto geselecteerd\n", phone.Screen);
        }

        [Fact]
        public void PhotosRefuseMoreThanTenAndCompleteStep3()
        {
            // Eleven 10-byte photos are refused with "Selecteren mislukt" and none is kept.
            var phone = StartWithAllSteps(Enumerable.Repeat(10, 11).ToArray());
            Assert.Contains("alert: Selecteren mislukt |", phone.Screen);
            Assert.Empty(AppManager.Instance.WorkPhotos);

            // An unreadable file gives the "Foutje" alert, and the loading line is gone again
            // afterwards.
            Do(phone, "answer OK", "pick " + Path.Combine(Home, "unreadable.jpg"), "tap btnSelectPhoto");
            Assert.Contains("alert: Foutje |", phone.Screen);
            Assert.DoesNotContain("loading:", phone.Screen);

            // Ten photos are accepted. All three steps are then complete and the submit button
            // appears.
            Do(phone, "answer OK", Pick(Enumerable.Repeat(10, 10).ToArray()), "tap btnSelectPhoto");
            Assert.Equal(10, AppManager.Instance.WorkPhotos.Count);
            Assert.True(AppManager.Instance.CompletedAllSteps);
            Assert.Contains("Step3SubtitleLabel: 10 foto's geselecteerd\n", phone.Screen);
            Assert.Contains("btnSubmit: STUUR PROJECT\n", phone.Screen);
        }

        [Fact]
        public void ChangeDetailsFromAStoredSignInOpensTheFilledLoginAndReturnsWithTheNewName()
        {
            StoreSignIn("Jan");
            // The logout icon opens LoginPage filled with the stored details. The four-digit code
            // prints as four stars because the screen masks password entries.
            var phone = Start("tap LogoutIcon");
            Assert.StartsWith("== LoginPage\n", phone.Screen);
            Assert.Contains("NameEntry: Jan\n", phone.Screen);
            Assert.Contains("EmailEntry: jan@example.com\n", phone.Screen);
            Assert.Contains("CodeEntry: ****\n", phone.Screen);

            // Signing in again returns to StepsPage with the new name and leaves no modal page
            // open.
            phone.Run(() => AppManager.Instance.Login("Piet", "piet@example.com", "1234"));
            Assert.StartsWith("== StepsPage\nNameLabel: Piet\n", phone.Screen);
            Assert.Empty(phone.ModalStack);
        }

        [Fact]
        public void ChangeDetailsAfterSigningInHereIgnoresASecondTapWithinTwoSeconds()
        {
            var phone = Start();
            phone.Run(() => AppManager.Instance.Login("Jan", "jan@example.com", "1234"));
            Do(phone, "tap LogoutIcon");
            phone.Run(() => AppManager.Instance.Login("Piet", "piet@example.com", "1234"));
            Assert.StartsWith("== StepsPage\nNameLabel: Piet\n", phone.Screen);

            // This second tap comes right after the one above, and the screen stays on StepsPage.
            Do(phone, "tap LogoutIcon");
            Assert.StartsWith("== StepsPage\n", phone.Screen);
        }

        [Fact]
        public void BackArrowsReturnToThePageBefore()
        {
            StoreSignIn("Jan");
            // Each back arrow goes one page back: from the scanner page to NumberPage, then to
            // StepsPage.
            var phone = Start("tap Step1Cell", "tap btnStartScan", "tap imgBack");
            Assert.StartsWith("== NumberPage\n", phone.Screen);
            Do(phone, "tap imgBack");
            Assert.StartsWith("== StepsPage\n", phone.Screen);

            // Completing step 2 directly makes step 3 reachable for the back-arrow checks below.
            phone.Run(() => AppManager.Instance.CompleteStep(AppManager.STEP2, null));
            Do(phone, "tap Step2Cell", "tap imgBack", "tap Step3Cell", "tap imgBack");
            Assert.StartsWith("== StepsPage\n", phone.Screen);
        }
    }
}
