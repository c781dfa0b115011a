// Stand-in for Xamarin.Essentials' Preferences and Permissions: the served 1.8.1 is a reference
// assembly whose members throw off a phone. Preferences live in a file in the user's local
// application-data folder, so a second start finds them; permissions answer as the phone's user
// chose (the phone stand-in sets UserAnswer with its allow and deny commands).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Xamarin.Essentials", "preferences.json");

        static Dictionary<string, string> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static string Get(string key, string defaultValue)
        {
            return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, string value)
        {
            var values = Load();
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        /// <summary>How the phone's user answers, for every permission alike.</summary>
        public static PermissionStatus UserAnswer { get; set; } = PermissionStatus.Granted;

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission
        {
            return Task.FromResult(UserAnswer);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission
        {
            return Task.FromResult(UserAnswer);
        }
    }
}
