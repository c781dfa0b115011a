/*
 * Sends a work order to the server as one multipart form: text fields, the work-order photo and
 * every work photo held by the AppManager singleton. PostWorkOrder builds the form, wraps each
 * photo stream through CreateFileContent, posts it with the shared HttpClient and checks the JSON
 * reply with StatusIsOk. Every failure, from missing photos to a timeout or an unreadable reply,
 * ends as false rather than as an exception.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using System.Threading;
using System.Net.Http.Headers;

namespace Cyredor
{
    public class ApiService
    {
        private readonly HttpClient client;

        public ApiService()
        {
            this.client = new HttpClient
            {
                BaseAddress = new Uri(Constants.ApiURL)
            };
            this.client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("multipart/form-data"));
            // A post still running after 120 seconds is cancelled; the exception that follows is
            // caught in PostWorkOrder and yields false.
            this.client.Timeout = TimeSpan.FromSeconds(120);
        }

        public async Task<bool> PostWorkOrder(string name, string email, string workOrderNumber)
        {
            try
            {
                var uri = Constants.ApiURL + "/api/v1/workorder";

                var appManager = AppManager.Instance;
                var imagesCount = appManager.WorkPhotos.Count;

                // Without at least one work photo nothing is posted and the caller gets false.
                if (imagesCount == 0)
                {
                    return false;
                }

                // The images field carries the same count as the number of image_N parts added
                // below.
                var data = new MultipartFormDataContent
                {
                    { new StringContent("YOUR_API_TOKEN"), "token" },
                    { new StringContent(name), "name" },
                    { new StringContent(email), "email" },
                    { new StringContent(workOrderNumber), "work_order" },
                    { new StringContent(imagesCount.ToString()), "images" }
                };

                data.Add(CreateFileContent(appManager.WorkOrderPhoto, "work_order_image.jpg", "image/jpeg", "work_order_image"), "work_order_image", "work_order_image.jpg");
                // Parts are numbered from 1: with three work photos the fields are image_1,
                // image_2 and image_3, with files image_1.jpg and so on.
                for (var i = 0; i < imagesCount; i++)
                {
                    var fieldName = "image_" + (i + 1).ToString();
                    data.Add(CreateFileContent(appManager.WorkPhotos[i], fieldName + ".jpg", "image/jpeg", fieldName), fieldName, fieldName + ".jpg");
                }

                // A non-success status skips the body and falls through to return false.
                using (var response = await client.PostAsync(uri, data))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var sr = new StreamReader(await response.Content.ReadAsStreamAsync()))
                        {
                            // A body that is not a JSON object throws here and also ends in false.
                            try
                            {
                                var json = JObject.Parse(sr.ReadToEnd());

                                if (json == null) return false;

                                return StatusIsOk(json);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        private StreamContent CreateFileContent(Stream stream, string fileName, string contentType, string name)
        {
            // A photo that an earlier attempt of the same job already sent is sent again from its start.
            stream.Position = 0;
            StreamContent fileContent = new StreamContent(stream);
            fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
            {
                Name = "\"" + name + "\"",
                FileName = "\"" + fileName + "\""
            };
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);

            return fileContent;
        }

        /// <summary>
        /// Accepts the reply only when it has a status field equal to ok in any letter case, so OK
        /// and Ok also pass; a missing status gives false.
        /// </summary>
        private bool StatusIsOk(JObject json)
        {
            if (json == null) return false;
            if (json["status"] == null) return false;

            return ((string)json["status"]).ToLower().Equals("ok");
        }
    }
}
