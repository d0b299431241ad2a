// Stand-in for the embedded Chromium browser component: it loads and keeps the page file, raises
// OnJSQuery when the page script sends a query (here the Player plays the page script's part) and
// keeps the answer. Nothing runs JavaScript.
using System.IO;
using UnityEngine;

namespace SimpleWebBrowser
{
    public class WebBrowser2D : MonoBehaviour
    {
        public delegate void JSQuery(string query);

        public event JSQuery OnJSQuery;

        /// <summary>The page file last loaded.</summary>
        public string Url { get; private set; }
        public string Page { get; private set; }
        /// <summary>The answer sent to the page for its last query; none for a new page or query.</summary>
        public string Response { get; private set; }

        public void ChangeWebsite(string url)
        {
            Url = url;
            Response = null;
            if (File.Exists(url))
            {
                Page = File.ReadAllText(url);
            }
            else
            {
                Debug.LogError("Page not found: " + url);
                Page = "Seite nicht gefunden: " + url;
            }
        }

        public void RespondToJSQuery(string response) => Response = response;

        /// <summary>What the page script does to send a query.</summary>
        public void SendJSQuery(string query)
        {
            Response = null;
            OnJSQuery?.Invoke(query);
        }
    }

    /// <summary>The same component in its 3D form.</summary>
    public class WebBrowser : WebBrowser2D { }
}
