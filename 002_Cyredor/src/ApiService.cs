/*
 * Builds and posts a multipart form for one work order: text fields, one work order photo and the
 * selected photos, with the count and streams read through the IMediaService dependency.
 * PostWorkOrder gathers those streams, wraps each with CreateFileContent, sends the form with the
 * shared HttpClient and checks the JSON reply with StatusIsOk. Every failure path, including any
 * exception, ends in false rather than throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Cyredor
{
	public class ApiService
	{
		#region Fields
		/// <summary>
		/// One client is created per instance and reused for each post.
		/// </summary>
		HttpClient client;
		/// <summary>
		/// Sent as the "token" form field on every post.
		/// </summary>
		static readonly string apiToken = "YOUR_API_TOKEN";
		Newtonsoft.Json.JsonSerializerSettings jsonSettings;
		#endregion

		public ApiService()
		{
			client = new HttpClient();
			client.BaseAddress = new Uri(Constants.ApiURL);
			client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("multipart/form-data"));
			// A post that runs longer than 120 seconds is cancelled; the resulting exception is
			// caught in PostWorkOrder and gives false.
			client.Timeout = TimeSpan.FromSeconds(120);
		}

		public async Task<bool> PostWorkOrder(string name, string email, string workOrderNumber)
		{
			try
			{
				// The uri is absolute, so the client's BaseAddress plays no part in resolving it.
				string uri = Constants.ApiURL + "/api/v1/workorder";

				//create the form data to be send
				IMediaService media = DependencyService.Get<IMediaService>();
				int numberOfImages = media.GetNumberOfPhotos();
				if (numberOfImages == 0)
				{
					// make sure that we have minimal 1 photo, otherwise consider this step as not completed
					return false;
				}

				// Building the form data
				MultipartFormDataContent requestContent = new MultipartFormDataContent();
				// Data
				requestContent.Add(new StringContent(apiToken), "token");
				requestContent.Add(new StringContent(name), "name");
				requestContent.Add(new StringContent(email), "email");
				requestContent.Add(new StringContent(workOrderNumber), "work_order");
				// Tells the server how many image_N parts follow.
				requestContent.Add(new StringContent(numberOfImages.ToString()), "images");

				//get streams
				Stream workOrderStream = await media.GetWorkOrderStream();
				// Both streams are needed before any file part is added; a null work order stream
				// or an empty image array returns false.
				Stream[] imageStreams = await media.GetImageStreams();
				// check if one of them is empty
				if (workOrderStream == null || imageStreams == null || imageStreams.Count() == 0)
				{
					return false;
				}

				// fill the form data
				requestContent.Add(CreateFileContent(workOrderStream, "work_order_image.jpg", "image/jpeg", "work_order_image"),
				   "work_order_image", "work_order_image.jpg");

				// Parts are named from the zero-based index plus one, so three photos give
				// image_1.jpg, image_2.jpg and image_3.jpg. The loop bound is the count from
				// GetNumberOfPhotos, not the array length.
				for (int i = 0; i < numberOfImages; i++)
				{
					var stream = imageStreams[i];
					// Name
					var fieldName = "image_" + (i + 1);

					requestContent.Add(CreateFileContent(stream, $"{fieldName}.jpg", "image/jpeg", fieldName),
									   fieldName, $"{fieldName}.jpg");
				}

				//and send it
				using (var response = await client.PostAsync(uri, requestContent))
				{
					// A non-success status skips the body and falls through to the final false.
					if (response.IsSuccessStatusCode)
					{
						using (var stream = await response.Content.ReadAsStreamAsync())
						using (var reader = new StreamReader(stream))
						{
							string result = null;

							try
							{
								result = reader.ReadToEnd();
								// JObject.Parse throws on a body that is not a JSON object; the
								// empty catch below swallows that and control reaches the final
								// false.
								var json = JObject.Parse(result);

								//json must has the status ok as well
								if (json != null && !StatusIsOk(json))
								{
									return false;
								}

								return true;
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

			// Reached after a non-success status, a malformed reply or any exception above.
			return false;
		}

		/// <summary>
		/// Wraps a stream as a file part with a quoted form-data name and file name and the given
		/// content type; the stream is read when the request is sent.
		/// </summary>
		private StreamContent CreateFileContent(Stream stream, string fileName, string contentType, string name)
		{
			var fileContent = new StreamContent(stream);
			fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
			{
				Name = $"\"{name}\"",
				FileName = $"\"{fileName}\""
			};

			fileContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);

			return fileContent;
		}

		#region Helper functions
		/// <summary>
		/// Passes only when a status value exists and equals ok in any letter case, so "OK" and
		/// "Ok" pass, while a missing status gives false.
		/// </summary>
		bool StatusIsOk(JObject json)
		{
			if (json is null) return false;
			if (json["status"] is null) return false;

			// check if status is ok
			string status = (string)json["status"];
			return status.ToLower().Equals("ok");
		}
		#endregion
	}
}
