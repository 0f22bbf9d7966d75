// Stand-in for UnityEngine.Networking.UnityWebRequest: a GET done with HttpClient, yieldable from a coroutine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        readonly string url;
        Task<HttpResponseMessage> request;
        HttpResponseMessage response;

        UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            request = new HttpClient().GetAsync(url);
            return new UnityWebRequestAsyncOperation(this);
        }

        public bool isDone => request != null && request.IsCompleted;
        public bool isNetworkError => request.IsFaulted;
        public bool isHttpError => !isNetworkError && !Response.IsSuccessStatusCode;
        public string error => isNetworkError ? request.Exception.InnerException.Message : isHttpError ? Response.ReasonPhrase : null;
        /// <summary>
        /// Each read builds a new handler and blocks on the response if the request is still
        /// running, where Unity returns one handler that fills as data arrives.
        /// </summary>
        public DownloadHandler downloadHandler => new DownloadHandler(isNetworkError ? "" : Response.Content.ReadAsStringAsync().Result);

        HttpResponseMessage Response => response ?? (response = request.Result);

        public void Dispose()
        {
            response?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest webRequest;

        internal UnityWebRequestAsyncOperation(UnityWebRequest webRequest)
        {
            this.webRequest = webRequest;
        }

        public override bool isDone => webRequest.isDone;
    }

    public class DownloadHandler
    {
        public DownloadHandler(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
