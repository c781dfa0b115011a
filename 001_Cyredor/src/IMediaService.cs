/*
 * Platform photo picking: OpenGallery reports its choice later through OnPicked, while PickPhoto
 * returns files that ScaleAndRotateImage turns into streams limited by maxResolution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Cyredor
{
    public interface IMediaService
    {
        void OpenGallery(bool isWorkOrder, float maxResolution = 1200f);
        event Action<List<Stream>> OnPicked;

        Task<List<MediaFile>> PickPhoto(bool multiSelect);
        Stream ScaleAndRotateImage(MediaFile file, float maxResolution = 1200f);
    }
}
