// Stand-in for the Unity engine's WWW web request: the request runs to its end when made, so a
// coroutine that yields it goes on at once with text or error set.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string text { get; private set; } = string.Empty;
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url)
        {
            try
            {
                using (HttpResponseMessage response = s_Client.GetAsync(url).GetAwaiter().GetResult())
                {
                    text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is TaskCanceledException)
            {
                error = e.Message;
            }
            Debug.Log("[WWW] GET " + url + (error == null ? " ok" : " failed: " + error));
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
