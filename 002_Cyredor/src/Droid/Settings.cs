/*
 * Stores app settings in Android's default shared preferences, one key per value, and commits each
 * Set at once through a fresh editor. Getters return a fixed default when a key is absent.
 * Doubles, dates and string lists are stored as float, long and JSON text.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Preferences;
using Newtonsoft.Json;

namespace Cyredor.Droid
{
	public class Settings : ISettings
	{
		/// <summary>
		/// Fetched once in the constructor and used by every getter and setter.
		/// </summary>
		ISharedPreferences preferences;

		public Settings()
		{
			preferences = PreferenceManager
				.GetDefaultSharedPreferences(Android.App.Application.Context);
		}

		/// <summary>
		/// A null or whitespace value or key is silently skipped, so an empty string can never be
		/// stored; use Remove to clear a key.
		/// </summary>
		public void Set(string _value, string _key)
		{
			if (!string.IsNullOrWhiteSpace(_value) && !string.IsNullOrWhiteSpace(_key))
			{
				var editor = preferences.Edit();
				editor.PutString(_key, _value);
				editor.Commit();
			}
		}

		public void Set(bool _value, string _key)
		{
			if (!string.IsNullOrWhiteSpace(_key))
			{
				var editor = preferences.Edit();
				editor.PutBoolean(_key, _value);
				editor.Commit();
			}
		}

		/// <summary>
		/// -1 is never written, so calling with -1 keeps whatever value the key already had.
		/// </summary>
		public void Set(int _value, string _key)
		{
			if (_value != -1 && !string.IsNullOrWhiteSpace(_key))
			{
				var editor = preferences.Edit();
				editor.PutInt(_key, _value);
				editor.Commit();
			}
		}

		/// <summary>
		/// The value is narrowed to float: 0.1 comes back from GetDouble as about 0.100000001. As
		/// in the int overload, -1 is skipped.
		/// </summary>
		public void Set(double _value, string _key)
		{
			if (_value != -1 && !string.IsNullOrWhiteSpace(_key))
			{
				var editor = preferences.Edit();
				editor.PutFloat(_key, (float)_value);
				editor.Commit();
			}
		}

		public void Set(DateTime _value, string _key)
		{
			if (!string.IsNullOrWhiteSpace(_key))
			{
				var editor = preferences.Edit();
				// The date is stored as a Windows file time in 100-nanosecond ticks since 1601
				// UTC. ToFileTime throws for earlier dates.
				editor.PutLong(_key, _value.ToFileTime());
				editor.Commit();
			}
		}

        public void Set(List<string> value, string key)
        {
            // The key is only null-checked here, not whitespace-checked as in the other setters.
            if (value != null && key != null)
            {
                var editor = preferences.Edit();
                editor.PutString(key, JsonConvert.SerializeObject(value));
                editor.Commit();
            }
        }

		public string GetString(string _key)
		{
			return preferences.GetString(_key, string.Empty);
		}

		public bool GetBool(string _key)
		{
			return preferences.GetBoolean(_key, false);
		}

		public int GetInt(string _key)
		{
			return preferences.GetInt(_key, 0);
		}

		public double GetDouble(string _key)
		{
			return preferences.GetFloat(_key, 0.0f);
		}

		public DateTime GetDateTime(string _key)
		{
			var fileTime = preferences.GetLong(_key, 0);
			// A missing key gives 0, which maps to new DateTime(0) instead of FromFileTime(0),
			// since that would give 1601 in local time.
			return fileTime == 0 ? new DateTime(0) : DateTime.FromFileTime(fileTime);
		}

        public List<string> GetListString(string key)
        {
            if (key == null)
                return new List<string>();

            var resultString = preferences.GetString(key, string.Empty);

            if (resultString == "")
                return new List<string>();

            return JsonConvert.DeserializeObject<List<string>>(resultString);
        }

		public void Remove(string _key)
		{
			if (!string.IsNullOrWhiteSpace(_key))
			{
				var editor = preferences.Edit();
				editor.Remove(_key);
				editor.Commit();
			}
		}
	}
}
