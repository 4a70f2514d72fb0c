/*
 * Every public call goes through SendAsync, which builds the absolute URL with an escaped query
 * string, adds a bearer token from the stored identity, sends through one shared HttpClient and
 * turns any non-success status into an exception. The typed methods then read the body as a string
 * and deserialize it with Newtonsoft defaults, while JSON request bodies are written in camelCase.
 * Downloads copy the raw body into the caller's stream instead, and they are the only calls that
 * can skip the token.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Dorviro.Mobile.Core.Services;
using Dorviro.Mobile.Data.Entities.Models;
using Dorviro.Mobile.Remote.Core.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Dorviro.Mobile.Remote.Services
{
    /// <summary>
    /// JSON calls to the backend. Paths are taken relative to the service URL, with or without a
    /// leading slash. A failed call throws an HttpRequestException whose message starts with the
    /// status code ("401 ...", "500 ..."), which is what the callers test.
    /// </summary>
    public class HttpService : IHttpService
    {
        /// <summary>
        /// Applies only to outgoing JSON, so a property UserName is sent as "userName"; responses
        /// are read with Json.NET defaults, which match names case-insensitively.
        /// </summary>
        private static readonly JsonSerializerSettings RequestSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        private readonly HttpClient _httpClient = new HttpClient();
        private readonly Uri _serviceUrl;
        private readonly IConfigurationService _configurationService;

        public HttpService(Uri serviceUrl, IConfigurationService configurationService)
        {
            // The trailing slash keeps the URL's own path when relative paths are added to it.
            _serviceUrl = new Uri(serviceUrl.AbsoluteUri.TrimEnd('/') + "/");
            _configurationService = configurationService;
        }

        public async Task<TModel> GetAsync<TModel>(string relativePath, IDictionary<string, object> queryString = null)
        {
            var response = await SendAsync(HttpMethod.Get, relativePath, null, queryString, false);
            return JsonConvert.DeserializeObject<TModel>(await response.Content.ReadAsStringAsync());
        }

        public async Task<TResponseModel> PostAsync<TRequestModel, TResponseModel>(string relativePath, TRequestModel requestModel, IDictionary<string, object> queryString = null)
        {
            var response = await SendAsync(HttpMethod.Post, relativePath, Json(requestModel), queryString, false);
            return JsonConvert.DeserializeObject<TResponseModel>(await response.Content.ReadAsStringAsync());
        }

        public async Task PostAsync<TRequestModel>(string relativePath, TRequestModel requestModel, IDictionary<string, object> queryString = null)
        {
            await SendAsync(HttpMethod.Post, relativePath, Json(requestModel), queryString, false);
        }

        public async Task<TResponseModel> PostFormAsync<TResponseModel>(string relativePath, IDictionary<string, string> formBody, IDictionary<string, object> queryString = null)
        {
            // The body is form-encoded key/value pairs, so RequestSettings and the camelCase
            // naming play no part here.
            var response = await SendAsync(HttpMethod.Post, relativePath, new FormUrlEncodedContent(formBody), queryString, false);
            return JsonConvert.DeserializeObject<TResponseModel>(await response.Content.ReadAsStringAsync());
        }

        public async Task DownloadAsync(string relativePath, Stream destination, IDictionary<string, object> queryString = null, bool anonymousCall = false)
        {
            var response = await SendAsync(HttpMethod.Get, relativePath, null, queryString, anonymousCall);
            // Copies the whole body into the caller's stream; this method neither rewinds nor
            // closes that stream.
            await response.Content.CopyToAsync(destination);
        }

        private static HttpContent Json<TRequestModel>(TRequestModel requestModel)
        {
            return new StringContent(JsonConvert.SerializeObject(requestModel, RequestSettings), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Sends with the stored identity's access token unless the call is anonymous or nobody has
        /// signed in.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string relativePath, HttpContent content, IDictionary<string, object> queryString, bool anonymousCall)
        {
            // Keys and values are percent-escaped and values are formatted with the invariant
            // culture, so { "page": 2, "q": "a b", "f": 1.5 } gives "?page=2&q=a%20b&f=1.5" on any
            // device locale.
            var query = queryString == null || !queryString.Any()
                ? ""
                : "?" + string.Join("&", queryString.Select(q => Uri.EscapeDataString(q.Key) + "=" + Uri.EscapeDataString(Convert.ToString(q.Value, CultureInfo.InvariantCulture))));
            // The leading slash is trimmed because a rooted path would replace the service URL's
            // own path: with a base path "/base/", "/api/v1/users/refresh" resolves to
            // "/base/api/v1/users/refresh".
            var request = new HttpRequestMessage(method, new Uri(_serviceUrl, relativePath.TrimStart('/') + query))
            {
                Content = content
            };

            if (!anonymousCall)
            {
                // The identity is read on every call, so a token stored by
                // AuthenticationService.RefreshTokenAsync is used by the very next request.
                var identity = await _configurationService.GetConfiguration<UserIdentity>("UserIdentity");
                if (identity != null)
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", identity.AccessToken);
                }
            }

            var response = await _httpClient.SendAsync(request);
            if (!response.IsSuccessStatusCode)
            {
                // The body is read before throwing so the server's error text travels in the
                // message, e.g. "401 Unauthorized: ...", which AuthenticateAsync matches with
                // StartsWith("401").
                throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {await response.Content.ReadAsStringAsync()}");
            }
            return response;
        }
    }
}
