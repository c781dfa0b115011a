// Part of the phone stand-in: the photo gallery, registered as the app's IMediaService in place of
// MediaService_Droid (which needs Xamarin.Android). The next picker gets the files of the last
// `pick` command; none means the user cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cyredor;
using Plugin.Media.Abstractions;

namespace Phone
{
    public class Gallery : IMediaService
    {
        public List<string> NextPick { get; set; } = new List<string>();

        // Raised only after OpenGallery, which is iOS's way.
        public event Action<List<Stream>> OnPicked { add { } remove { } }

        public void OpenGallery(bool isWorkOrder, float maxResolution = 1200f)
        {
            throw new NotSupportedException();
        }

        public Task<List<MediaFile>> PickPhoto(bool multiSelect)
        {
            var files = NextPick.Select(path => new MediaFile(path, () => File.OpenRead(path))).ToList();
            NextPick = new List<string>();
            return Task.FromResult(files.Count > 0 ? files : null);
        }

        /// <summary>Hands out the picked file's bytes as they are: there is no photo to scale.</summary>
        public Stream ScaleAndRotateImage(MediaFile file, float maxResolution = 1200f)
        {
            using (var stream = file.GetStream())
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
        }
    }
}
