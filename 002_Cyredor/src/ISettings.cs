/*
 * Declares the key-value settings contract that platform code implements, together with the
 * delegate type used to report a photo count.
 */
using System;
using System.Collections.Generic;

namespace Cyredor
{
    public interface ISettings
	{
        void Set(string value, string key);
        void Set(bool value, string key);
        void Set(int value, string key);
        void Set(double value, string key);
        void Set(DateTime value, string key);
        void Set(List<string> value, string key);

        string GetString(string key);
        bool GetBool(string key);
        int GetInt(string key);
        double GetDouble(string key);
        DateTime GetDateTime(string key);
        List<string> GetListString(string key);
        void Remove(string _key);
    }

    public static class MediaSelectedCallBack
    {
        /// <summary>
        /// This is the signature of the OnSelected callback that IMediaService.OpenGallery takes;
        /// its argument is the number of selected photos.
        /// </summary>
        public delegate void MediaSelectedHandler(int numberOfSelectedPhotos);
    }
}
