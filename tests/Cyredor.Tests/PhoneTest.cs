using System;
using System.IO;
using System.Linq;
using Cyredor;
using Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

// The app keeps singletons (AppManager.Instance, Application.Current, DependencyService).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cyredor.Tests
{
    /// <summary>Each test starts with its own preferences folder, a fresh job and permissions allowed.</summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly string Home = Directory.CreateTempSubdirectory().FullName;

        protected PhoneTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Home);
            AppManager.Instance.Reset();
            Permissions.UserAnswer = PermissionStatus.Granted;
        }

        public void Dispose() => Directory.Delete(Home, true);

        protected static void StoreSignIn(string name)
        {
            Preferences.Set(Constants.Key_Name, name);
            Preferences.Set(Constants.Key_Email, "jan@example.com");
            Preferences.Set(Constants.Key_Code, "1234");
        }

        protected static PhoneHost Start(params string[] commands)
        {
            var phone = new PhoneHost();
            Do(phone, commands);
            return phone;
        }

        protected static void Do(PhoneHost phone, params string[] commands)
        {
            foreach (var command in commands)
            {
                phone.Do(command);
            }
        }

        protected static T View<T>(PhoneHost phone, string name) => phone.VisiblePage.FindByName<T>(name);

        /// <summary>Photo files of the given sizes, as a `pick` command.</summary>
        protected string Pick(params int[] sizes)
        {
            return "pick " + string.Join(" ", sizes.Select(size =>
            {
                var path = Path.Combine(Home, Path.GetRandomFileName());
                File.WriteAllBytes(path, new byte[size]);
                return path;
            }));
        }

        /// <summary>The commands that give a job a number, a work-order photo and the given photos.</summary>
        protected string[] AllSteps(params int[] photoSizes)
        {
            return new[] { "tap Step1Cell", "type eCode 4711", "tap btnNext",
                "tap Step2Cell", Pick(100), "tap btnSelectPhoto",
                "tap Step3Cell", Pick(photoSizes), "tap btnSelectPhoto" };
        }

        /// <summary>Signed in, with all three steps done.</summary>
        protected PhoneHost StartWithAllSteps(params int[] photoSizes)
        {
            StoreSignIn("Jan");
            return Start(AllSteps(photoSizes));
        }
    }
}
