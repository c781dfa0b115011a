// Stand-in for Acr.UserDialogs, which no registry here serves: the loading dialog only.
// The phone stand-in (stubs/Phone) sets Instance and shows the loading text on its screen.
namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }
}
