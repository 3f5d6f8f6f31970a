// Stand-in for the Unity engine: WWW and WWWForm, which post a form over HTTP for real. A coroutine
// that yields a WWW goes on, in the next frame, once the answer is in.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<(string text, string error)> answer;

        public WWW(string url, WWWForm form) { answer = Post(url, form); }

        static async Task<(string, string)> Post(string url, WWWForm form)
        {
            try
            {
                var response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                string body = await response.Content.ReadAsStringAsync();
                return response.IsSuccessStatusCode ? (body, null) : (body, $"{(int)response.StatusCode} {response.ReasonPhrase}");
            }
            catch (Exception e) { return ("", e.Message); }
        }

        public bool isDone => answer.IsCompleted;
        public string text => answer.Result.text;
        public string error => answer.Result.error;
        internal void Wait() => answer.Wait();
        // The answer is a plain task here, so there is nothing to release.
        public void Dispose() { }
    }
}

// UrlController names this namespace and uses nothing in it.
namespace UnityEngine.Networking
{
    internal static class Namespace { }
}
