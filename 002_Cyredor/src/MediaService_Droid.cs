/*
 * Lets the user pick photos on Android and prepares them for upload. PickPhoto starts
 * CustomMediaPickerActivity through an explicit intent and awaits a one-shot handler on that
 * activity's static MediaPicked event, which completes a static TaskCompletionSource. A pick can
 * start only while that static slot is empty, which limits it to one pending pick at a time.
 * ScaleAndRotateImage separately turns a MediaFile into a downscaled, EXIF-rotated JPEG stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Java.IO;
using Cyredor;
using Cyredor.Droid;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Android.App.Application;

[assembly: Dependency(typeof(MediaService_Droid))]
namespace Cyredor
{
    public class MediaService_Droid : Java.Lang.Object, IMediaService
    {
        public event Action<List<Stream>> OnPicked;
        internal static TaskCompletionSource<MediaFile> CompletionSource;
        /// <summary>
        /// Slot for the pending pick; null means a new pick may start.
        /// </summary>
        internal static TaskCompletionSource<List<MediaFile>> CompletionSourceMulti;

        public void OpenGallery(bool isWorkOrder, float maxResolution = 1200)
        {
            throw new NotSupportedException();
        }

        public async Task<List<MediaFile>> PickPhoto(bool multiSelect)
        {
            var result = await TakeMediasAsync(multiSelect);
            if (result != null)
            {
                return result;
            }
            return null;
        }

        private Task<List<MediaFile>> TakeMediasAsync(bool multiSelect)
        {
            EventHandler<MediaPickedEventArgs> handler = null;
            handler = (s, e2) =>
            {
                // Taking the source and unsubscribing before anything else frees the slot for the
                // next pick and stops this handler from running again.
                var tcs = Interlocked.Exchange(ref CompletionSourceMulti, null);
                CustomMediaPickerActivity.MediaPicked -= handler;
                if (e2.RequestId != 0) return; // Ignore other requests
                // A cancelled pick completes with null rather than an exception, so PickPhoto also
                // yields null.
                if (e2.IsCanceled)
                    tcs.SetResult(null);
                else if (e2.Error != null)
                    tcs.SetException(e2.Error);
                else
                    tcs.SetResult(e2.Media);
            };

            var src = new TaskCompletionSource<List<MediaFile>>();
            // Installs src only if no pick is pending; a second concurrent call throws instead of
            // replacing the first caller's source.
            if (Interlocked.CompareExchange(ref CompletionSourceMulti, src, null) != null)
            {
                throw new InvalidOperationException("Only one operation can be active at a time");
            }

            var context = Xamarin.Essentials.Platform.CurrentActivity ?? Application.Context;
            try
            {
                context.StartActivity(CreateMediaIntent(multiSelect));
            }
            catch
            {
                // Frees the slot again, so a later pick can start.
                CompletionSourceMulti = null;
                throw;
            }

            CustomMediaPickerActivity.MediaPicked += handler;

            return CompletionSourceMulti.Task;
        }

        public Stream ScaleAndRotateImage(MediaFile file, float maxResolution = 1200)
        {
            Bitmap bitmap;
            using (var stream = file.GetStreamWithImageRotatedForExternalStorage())
            {
                bitmap = BitmapFactory.DecodeStream(stream);
            }
            Matrix matrix = new Matrix();
            int w = bitmap.Width;
            int h = bitmap.Height;

            if (w > maxResolution || h > maxResolution)
            {
                // Scales by the longer side so both sides fit; 4000x3000 with max 1200 gives
                // 1200/4000 = 0.3, producing 1200x900.
                float scaleSize = h > w ? maxResolution / h : maxResolution / w;
                matrix.PostScale(scaleSize, scaleSize);
            }

            try
            {
                Java.IO.File f = new Java.IO.File(file.Path);
                ExifInterface exif = new ExifInterface(f.AbsolutePath);
                // EXIF orientations 6, 3 and 8 become 90, 180 and 270 degree rotations; other
                // values leave the image unrotated, and read errors are swallowed so only the
                // scaling applies.
                int rotation = exif.GetAttributeInt(ExifInterface.TagOrientation, 0);

                switch (rotation)
                {
                    case 6:
                        matrix.PostRotate(90);
                        break;
                    case 3:
                        matrix.PostRotate(180);
                        break;
                    case 8:
                        matrix.PostRotate(270);
                        break;
                }
            }
            catch (Exception)
            {
            }

            // Scale and rotation are applied together in one new bitmap.
            bitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, false);

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] imageBytes = new byte[0];
                try
                {
                    // JPEG at quality 80; if compression throws, imageBytes stays empty and the
                    // caller gets a zero-length stream.
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 80, ms);
                    imageBytes = ms.ToArray();

                    bitmap.Recycle();
                }
                catch (Exception)
                {
                }

                // A fresh stream over the copied bytes stays readable after ms is disposed.
                return new MemoryStream(imageBytes);
            }
        }

        private Intent CreateMediaIntent(bool multiSelect, bool tasked = true)
        {
            // Falls back to the application context when no activity is current, which is why the
            // NewTask flag is set below.
            var intent = new Intent(Xamarin.Essentials.Platform.CurrentActivity ?? Application.Context, typeof(CustomMediaPickerActivity));
            intent.PutExtra("multi_select", multiSelect);
            intent.SetFlags(ActivityFlags.NewTask);
            return intent;
        }
    }
}
