/*
 * Static helpers for files under the streaming assets folder: reading a text file, with line
 * comments optionally removed, and loading an image as a texture inside a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System;

public class Helper
{
    public static string ReadStreamingAssetFile(string path, bool stripComments = true)
    {
        path = Path.Combine(Application.streamingAssetsPath, path);

        if (File.Exists(path))
        {
            if (stripComments)
            {
                string[] lines = File.ReadAllLines(path);

                string strippedLine = "";

                foreach (string line in lines)
                {
                    // Everything from the first // on a line is cut, then the line is trimmed and
                    // appended with no separator, so the result is one line; e.g. '  "a": 1, //
                    // note' becomes '"a": 1,'.
                    int commentStart = line.IndexOf("//");
                    strippedLine += commentStart == -1 ? line.Trim() : line.Substring(0, commentStart).Trim();
                }
                return strippedLine;
            }
            else
            {
                return File.ReadAllText(path);
            }

        }
        else throw new FileNotFoundException("File '" + path + "' was not found", path);
    }

    public static IEnumerator LoadTexture2D(string relativePath, Action<Texture2D> onFinished)
    {
        string fpath = "File://" + Path.Combine(Application.streamingAssetsPath, relativePath);

        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(fpath))
        {
            yield return uwr.SendWebRequest();
            // The coroutine yields until the request ends; on a network or HTTP error it logs and
            // throws, so onFinished only ever receives a loaded texture.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.LogError(uwr.error);
                throw new IOException();
            }
            else
            {
                onFinished(DownloadHandlerTexture.GetContent(uwr));
            }
        }
    }

}
