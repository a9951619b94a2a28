using ELDELIA.Blazor.Components.Models;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using IO = System.IO;

namespace ELDELIA.Blazor.Components.Services
{
    /// <summary>
    /// Make Load attachment file from InputFile working in WebAssembly more easy and correct
    /// </summary>
    public class InputFileService
    {
        public const int DEFAULT_MAX_IMG_WIDTH = 1280;
        public const int DEFAULT_MAX_IMG_HEIGHT = 1280;

        /// <summary>
        /// Convert list <see cref="IBrowserFile"/> from <see cref="InputFileChangeEventArgs"/> to <see cref="BrowserFileModel"/>
        /// </summary>
        /// <param name="e">The <see cref="InputFileChangeEventArgs"/></param>
        /// <param name="maxAllowedSize">The maximum file size in bytes you're willing to read (default: 30MB = 30 * 1024 * 1024)</param>
        /// <param name="maxImgWidth">The maximum allowed width of an image file in pixels (default: 1280)</param>
        /// <param name="maxImgHeight">The maximum allowed height of an image file in pixels (default: 1280)</param>
        /// <param name="maximumFileCount">The maximum number of files you're willing to read (default: 10)</param>
        /// <returns>List <see cref="BrowserFileModel"/></returns>
        public async Task<List<BrowserFileModel>> GetBrowserFilesAsync(InputFileChangeEventArgs e, long maxAllowedSize = 30 * 1024 * 1024, int maxImgWidth = DEFAULT_MAX_IMG_WIDTH, int maxImgHeight = DEFAULT_MAX_IMG_HEIGHT, int maximumFileCount = 10)
        {
            var results = new List<BrowserFileModel>();
            var files = e.GetMultipleFiles(maximumFileCount);
            foreach (var f in files)
            {
                var item = await GetBrowserFileAsync(f, maxAllowedSize, maxImgWidth, maxImgHeight);
                results.Add(item);
            }

            return results;
        }

        /// <summary>
        /// Convert <see cref="IBrowserFile"/> to <see cref="BrowserFileModel"/>
        /// </summary>
        /// <param name="file">The <see cref="IBrowserFile"/></param>
        /// <param name="maxAllowedSize">The maximum file size in bytes you're willing to read (default: 30MB = 30 * 1024 * 1024)</param>
        /// <param name="maxImgWidth">The maximum allowed width of an image file in pixels (default: 1280)</param>
        /// <param name="maxImgHeight">The maximum allowed height of an image file in pixels (default: 1280)</param>
        /// <returns><see cref="BrowserFileModel"/></returns>
        public async Task<BrowserFileModel> GetBrowserFileAsync(IBrowserFile file, long maxAllowedSize = 30 * 1024 * 1024, int maxImgWidth = DEFAULT_MAX_IMG_WIDTH, int maxImgHeight = DEFAULT_MAX_IMG_HEIGHT)
        {
            if (file is null)
                throw new ArgumentNullException(nameof(file));

            var fileName = file.Name;
            var contentType = file.ContentType;
            if (file.ContentType.StartsWith("image", StringComparison.InvariantCultureIgnoreCase))
            {
                // Fix: Image file MemoryStream from WebAssembly cannot be seek(=0) => re-read file then convert to stream
                // Convert all image to JPEG format
                contentType = "image/jpeg";
                file = await file.RequestImageFileAsync(contentType, maxImgWidth, maxImgHeight);

                fileName = Path.ChangeExtension(fileName, ".jpeg");// Change extension
            }

            using var imageStream = file.OpenReadStream(maxAllowedSize);
            using var ms = new MemoryStream();
            await imageStream.CopyToAsync(ms);
            var data = ms.ToArray();

            return new BrowserFileModel
            {
                Uid = Guid.NewGuid(),
                Name = fileName,
                Size = file.Size,
                ContentType = contentType,
                Data = data
            };
        }

        /// <summary>
        /// Convert the image file attachment to Base64 string format to view it on Web page
        /// </summary>
        /// <param name="browserFile">The image <see cref="BrowserFileModel"/></param>
        /// <returns>The Base64 string</returns>
        public async Task<string> ConvertToBase64Async(BrowserFileModel browserFile)
        {
            if (browserFile is null)
                throw new ArgumentNullException(nameof(browserFile));

            return await ConvertToBase64Async(browserFile.Data, browserFile.ContentType);
        }

        /// <summary>
        /// Convert the image file attachment to Base64 string format to view it on Web page
        /// </summary>
        /// <param name="data"><see cref="BrowserFileModel.Data"/></param>
        /// <param name="format"><see cref="BrowserFileModel.ContentType"/></param>
        public async Task<string> ConvertToBase64Async(byte[] data, string format)
        {
            if (data is null)
                throw new ArgumentNullException(nameof(data));
            if (string.IsNullOrWhiteSpace(format))
                throw new ArgumentNullException(nameof(format));

            if (!format.StartsWith("image", StringComparison.InvariantCultureIgnoreCase))
                throw new ArgumentException("Format must be started with 'image'", nameof(format));

            var base64 = Convert.ToBase64String(data);
            return await Task.FromResult($"data:{format.ToLower()};base64,{base64}");
        }
    }
}
