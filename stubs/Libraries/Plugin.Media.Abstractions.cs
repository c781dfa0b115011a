// Stand-in for Plugin.Media.Abstractions (Xam.Plugin.Media), which no registry here serves:
// the picked file as the gallery hands it out.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return streamGetter();
        }
    }
}
