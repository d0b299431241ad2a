// Stand-in for Unity's UnityWebRequest texture download: only file:// URLs, read at once.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        internal Texture2D texture;

        internal UnityWebRequest(string url) { this.url = url; }

        public bool isNetworkError { get; private set; }
        public bool isHttpError => false;
        public string error { get; private set; }

        /// <summary>Reads the file of a file:// URL; a missing file is a network error.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            if (File.Exists(path))
            {
                byte[] png = File.ReadAllBytes(path);
                // A PNG holds its width and height big-endian at bytes 16 and 20.
                int Read(int at) => png.Length < at + 4 ? 0 : (png[at] << 24) | (png[at + 1] << 16) | (png[at + 2] << 8) | png[at + 3];
                texture = new Texture2D(Read(16), Read(20)) { name = Path.GetFileNameWithoutExtension(path) };
            }
            else
            {
                isNetworkError = true;
                error = "Cannot connect to destination host: " + url;
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri);
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) => www.texture;
    }
}
