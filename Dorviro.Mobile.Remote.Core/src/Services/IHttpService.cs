/*
 * Declares typed HTTP calls addressed by relative path, each taking optional query-string values.
 * Responses are returned as the requested model type, except where a call returns only a Task or
 * writes into a stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Dorviro.Mobile.Remote.Core.Services
{
    public interface IHttpService
    {
        Task<TModel> GetAsync<TModel>(string relativePath, IDictionary<string, object> queryString = null);

        Task<TResponseModel> PostAsync<TRequestModel, TResponseModel>(string relativePath, TRequestModel requestModel, IDictionary<string, object> queryString = null);

        /// <summary>
        /// Overload for posts whose response is not mapped to a model.
        /// </summary>
        Task PostAsync<TRequestModel>(string relativePath, TRequestModel requestModel, IDictionary<string, object> queryString = null);

        Task<TResponseModel> PostFormAsync<TResponseModel>(string relativePath, IDictionary<string, string> formBody, IDictionary<string, object> queryString = null);

        /// <summary>
        /// Writes the response into the caller's stream instead of returning a model, and
        /// anonymousCall is false unless set.
        /// </summary>
        Task DownloadAsync(string relativePath, Stream destination, IDictionary<string, object> queryString = null, bool anonymousCall = false);
    }
}
