// Stands in for Unity's UnityEngine.Networking.UnityWebRequest/DownloadHandler and UnityEngine.WWWForm: real HTTP through HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    /// <summary>Form fields, posted as application/x-www-form-urlencoded.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
        public byte[] data { get; internal set; } = new byte[0];
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>
    /// Sends the request when SendWebRequest is called and waits for the answer there, so the
    /// returned operation is already done; the frame loop does not run meanwhile.
    /// </summary>
    public partial class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Requests here give up after 30 seconds, while Unity's UnityWebRequest has no timeout
        /// unless its timeout property is set.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private WWWForm _form;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        public static UnityWebRequest Post(string uri, WWWForm formData) { return new UnityWebRequest(uri, "POST") { _form = formData }; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (IsFileUrl) ReadFile();
            else try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (_form != null) request.Content = new FormUrlEncodedContent(_form.fields);
                using (HttpResponseMessage response = Client.Send(request))
                {
                    responseCode = (long)response.StatusCode;
                    downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    downloadHandler.text = System.Text.Encoding.UTF8.GetString(downloadHandler.data);
                    isHttpError = responseCode >= 400;
                    if (isHttpError) error = "HTTP/1.1 " + responseCode;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                isNetworkError = true;
                error = e.Message;
            }
            isDone = true;
            var operation = new UnityWebRequestAsyncOperation { webRequest = this };
            operation.Finish();
            return operation;
        }

        public AsyncOperation Send() { return SendWebRequest(); }

        /// <summary>
        /// Dispose does nothing in this stub, whereas Unity's Dispose releases the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
