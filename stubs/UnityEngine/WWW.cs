// Stand-in for the Unity engine: WWW and WWWForm. A real HTTP request (GET, or POST of the form, multipart when
// it holds binary data) made at once, so it is done when constructed; on failure text is "" and error says why.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW
    {
        /// <summary>
        /// Requests fail with an error message after 30 seconds, a limit Unity's WWW does not set.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) request.Content = form.Content();
                using (HttpResponseMessage response = Client.Send(request))
                {
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else bytes = response.Content.ReadAsByteArrayAsync().Result;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public byte[] bytes { get; private set; } = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public string error { get; private set; }

        public float progress { get { return 1f; } }

        public bool isDone { get { return true; } }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        private readonly List<Tuple<string, byte[], string>> files = new List<Tuple<string, byte[], string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = "file.dat")
        {
            files.Add(Tuple.Create(fieldName, contents, fileName));
        }

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in fields) content.Add(new StringContent(field.Value), field.Key);
            foreach (Tuple<string, byte[], string> file in files) content.Add(new ByteArrayContent(file.Item2), file.Item1, file.Item3);
            return content;
        }
    }
}
