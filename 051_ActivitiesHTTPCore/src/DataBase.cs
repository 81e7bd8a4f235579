/*
 * Defines the payload contract: every payload writes itself into an HttpRequestMessage, file
 * payloads also accept send-time names, and string payloads accept an encoding. DataBase supplies
 * the two merging helpers that subclasses call after building their content, so several payloads
 * added to one request build up a single body.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Activities.HTTP.Core
{
    public interface IData
    {
        void AddContent(HttpRequestMessage request, string contenDataType);
    }

    public interface IFileData : IData
    {
        void AddFileInfo(IEnumerable<string> fileName);
    }

    public interface IStringData : IData
    {
        void AddEncode(string dataEncode);
    }
}

namespace Activities.HTTP.Core.AbstractClasses
{
    public abstract class DataBase : IData
    {
        public abstract void AddContent(HttpRequestMessage request, string contenDataType);

        #region AddContent
        /// <summary>
        /// With no body, the parts become the body. An existing multipart body receives each new
        /// part, and any other body is wrapped as the last part of the new multipart content.
        /// </summary>
        public void AddContentToRequest(HttpRequestMessage request, MultipartFormDataContent multipartFormContent)
        {
            if (request.Content == null)
            {
                request.Content = multipartFormContent;
            }
            else
            {
                if (request.Content is MultipartFormDataContent)
                {
                    var multipart = request.Content as MultipartFormDataContent;
                    foreach (var item in multipartFormContent)
                    {
                        multipart.Add(item);
                    }
                }
                else
                {
                    multipartFormContent.Add(request.Content);
                    request.Content = multipartFormContent;
                }
            }
        }

        /// <summary>
        /// The string becomes the body when there is none. Otherwise it is appended to a multipart
        /// body, or a new multipart content holds the old body first and the string second.
        /// </summary>
        public void AddContentToRequest(HttpRequestMessage request, StringContent stringContent)
        {
            if (request.Content == null)
            {
                request.Content = stringContent;
            }
            else
            {
                if (request.Content is MultipartFormDataContent)
                {
                    var multipart = request.Content as MultipartFormDataContent;
                    multipart.Add(stringContent);
                }
                else
                {
                    MultipartFormDataContent multipartFormDataContent = new MultipartFormDataContent()
                    {
                        request.Content,
                        stringContent
                    };
                    request.Content = multipartFormDataContent;
                }
            }
        }
        #endregion
    }
}
