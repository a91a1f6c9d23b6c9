// Stand-in for Unity's WWW, WWWForm, UnityWebRequest and SceneManager. Requests are real HTTP through
// one HttpClient, which follows HttpClient.DefaultProxy; file:// URLs and plain paths are read from
// disk. Each request completes before the call that starts it returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using NLayer;

namespace UnityEngine
{
    static class Web
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>The body, the error (null on success: the status on an HTTP error, the message on a transport failure).</summary>
        internal static (byte[] body, string error, bool networkError) Fetch(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    return (File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url), null, false);
                }
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                request.Content = body == null ? null : new ByteArrayContent(body);
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (h.Key != "Content-Type")
                    {
                        request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    else
                    {
                        request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using HttpResponseMessage response = client.Send(request);
                MemoryStream answer = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(answer);
                return (answer.ToArray(), response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase, false);
            }
            catch (Exception e) when (e is HttpRequestException || e is IOException || e is UnauthorizedAccessException)
            {
                return (new byte[0], e.Message, true);
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        public WWW(string url) : this(url, null, new Dictionary<string, string>()) { }

        /// <summary>Posts postData, as a form unless the headers give another Content-Type.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Dictionary<string, string> all = new Dictionary<string, string>(headers);
            all.TryAdd("Content-Type", "application/x-www-form-urlencoded");
            (bytes, error, _) = Web.Fetch(postData == null ? "GET" : "POST", url, postData, all);
        }

        public byte[] bytes { get; }
        public string error { get; }
        public bool isDone => true;
        public float progress => 1;
        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>Holds nothing to free: the request completed when it was made.</summary>
        public void Dispose() { }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>Decodes MP3 bytes into a clip of interleaved samples.</summary>
        public AudioClip GetAudioClip()
        {
            using MpegFile mp3 = new MpegFile(new MemoryStream(bytes));
            List<float> samples = new List<float>();
            float[] buffer = new float[8192];
            for (int n; (n = mp3.ReadSamples(buffer, 0, buffer.Length)) > 0;)
            {
                samples.AddRange(buffer.Take(n));
            }
            AudioClip clip = AudioClip.Create("", samples.Count / mp3.Channels, mp3.Channels, mp3.SampleRate, false);
            clip.SetData(samples.ToArray(), 0);
            return clip;
        }
    }

    public sealed class WWWForm
    {
        readonly List<string> fields = new List<string>();

        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

namespace UnityEngine.Networking
{
    public sealed class UnityWebRequest : IDisposable
    {
        readonly string method, url;
        readonly byte[] body;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        UnityWebRequest(string method, string url, byte[] body)
        {
            this.method = method;
            this.url = url;
            this.body = body;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest("GET", uri, null);

        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest("PUT", uri, bodyData);

        public DownloadHandler downloadHandler { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        /// <summary>
        /// This jumps from 0 to 1 once Send has run, with no values in between, unlike Unity, which
        /// reports progress while the body is being sent.
        /// </summary>
        public float uploadProgress => downloadHandler == null ? 0 : 1;

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>Holds nothing to free: the request completed in Send.</summary>
        public void Dispose() { }

        public AsyncOperation Send()
        {
            byte[] answer;
            (answer, error, isNetworkError) = Web.Fetch(method, url, body, headers);
            downloadHandler = new DownloadHandler { data = answer };
            return new AsyncOperation();
        }
    }

    public sealed class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => Encoding.UTF8.GetString(data);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    /// <summary>Loads no scene: it records which one is active.</summary>
    public static class SceneManager
    {
        static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => active = new Scene { buildIndex = sceneBuildIndex };
    }
}
