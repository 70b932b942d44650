// Stand-in for haxe.Http as the Haxe sys targets have it: request() is synchronous and hands the
// body to onData, or the failure to onError, before it returns.
using System;
using System.Net.Http;
using haxe.lang;

namespace haxe
{
    public class Http : HxObject
    {
        private static readonly HttpClient _client = new HttpClient();

        public string url;
        public Function onData;
        public Function onError;

        public Http(string url)
        {
            this.url = url;
        }

        public virtual void request(bool post)
        {
            string body;
            try
            {
                HttpRequestMessage message = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, url);
                using (HttpResponseMessage response = _client.Send(message))
                {
                    response.EnsureSuccessStatusCode();
                    body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception e)
            {
                onError?.__hx_invoke1_o(0.0, e.Message);
                return;
            }
            onData?.__hx_invoke1_o(0.0, body);
        }
    }
}
