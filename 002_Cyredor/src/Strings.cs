/*
 * Holds the Dutch interface texts that pages show, plus an email format check that the login form
 * runs before it lets the user log in.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Cyredor
{
	static class Strings
    {
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;
            else
                return Regex.IsMatch(email, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,}|[0-9]{1,3})(\]?)$");
        }

        public static readonly string LoginTitle1 = "Welkom, ";
        public static readonly string LoginTitle2 = "eerst even inloggen ";
        public static readonly string LoginTitleAlreadyLoggedIn1 = "Wijzig uw naam ";
        public static readonly string LoginTitleAlreadyLoggedIn2 = "en/of e-mailadres ";
        /// <summary>
        /// LoginPage sets the three field labels from these placeholders; it builds its title spans
        /// from its own text instead.
        /// </summary>
        public static readonly string LoginNamePlaceholder = "Vul je naam in";
        public static readonly string LoginEmailPlaceholder = "Vul je e-mailadres in";
        public static readonly string LoginCodePlaceholder = "Vul de code in";
        public static readonly string LoginButtonText = "INLOGGEN";
        public static readonly string StepsTitle = "Welkom, ";
        public static readonly string StepsDescription = "Volg hieronder de 3 stappen en je bent klaar met je werkzaamheden";
        public static readonly string Step1Title = "1. Nummer werkbon";
        public static readonly string Step2Title = "2. Upload werkbon";
        public static readonly string Step3Title = "3. Upload foto('s)";
        /// <summary>
        /// Starts with a space, so a count placed before it, such as "3", reads "3 foto's
        /// geupload".
        /// </summary>
        public static readonly string StepsUploadedXPhotos = " foto's geupload";
        public static readonly string StepsButton = "VERSTUUR PROJECT";
        public static readonly string NumberTitle = "Wat is het nummer van jouw werkbon";
        public static readonly string NumberPlaceholder = "Voer het nummer handmatig in";
        public static readonly string ORString = "OF";
        public static readonly string StartScan = "START SCAN";
        public static readonly string UploadWOTitle = "Upload jouw werkbon";
        public static readonly string UploadWODescription1 = "Maak eerst een foto van jouw werkbon";
        public static readonly string UploadWODescription2 = "Heb je een foto van de werkbon? Upload deze via de onderstaande knop";
        public static readonly string UploadButton = "KIES FOTO";
        public static readonly string PhotosTitle = "Maak foto's van jouw werk";
        public static readonly string Photos1Title = "Maak eerst een aantal foto's van jouw werkzaamheden";
        public static readonly string Photos2Title = "Heb je de foto's gemaakt? Selecteer deze via de onderstaande knop";
        public static readonly string PhotosButton = "KIES FOTO'S";
        public static readonly string NoInternetConnection = "Je hebt geen internetconnectie, probeer later opnieuw";

        /// <summary>
        /// General labels for dialogs and buttons.
        /// </summary>
        public static readonly string OK = "OK";
        public static readonly string Cancel = "Annuleren";
        public static readonly string Error = "Fout";
        public static readonly string Close = "Sluiten";
        public static readonly string Welcome = "Welkom";
        public static readonly string Save = "Opslaan";
        public static readonly string Name = "Naam";
        public static readonly string Email = "E-mail";
    }
}
