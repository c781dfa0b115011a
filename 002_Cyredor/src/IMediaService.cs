/*
 * Declares the platform media operations that shared code calls: opening the gallery with a
 * selection callback, counting and reading selected photos as streams, and clearing the selection.
 */
using System.IO;
using System.Threading.Tasks;

namespace Cyredor
{
    public interface IMediaService
    {
        void OpenGallery(bool isWorkOrder, MediaSelectedCallBack.MediaSelectedHandler OnSelected);
        Stream GetWorkOrderPhotos();
        int GetNumberOfPhotos();
        Stream GetPhotos(int index);
        Task<Stream> GetWorkOrderStream();
        Task<Stream[]> GetImageStreams();
        void Reset();
        bool CameraAccessDenied();
        void OnPause();
    }
}
