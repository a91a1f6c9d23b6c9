// Stand-ins for the plug-ins and services the scripts call: NativeGallery (the device's media
// gallery), Firebase Analytics, the singleton base of the native plug-in, and two namespaces that
// files import but take nothing from.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device gallery: a pick prints its title and MIME type, then reads the picked path from
/// standard input, where an empty line or the end of input means nothing was picked.
/// </summary>
public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*", int maxSize = -1) =>
        Pick(callback, title, mime);

    public static Permission GetAudioFromGallery(MediaPickCallback callback, string title = "", string mime = "audio/*") =>
        Pick(callback, title, mime);

    static Permission Pick(MediaPickCallback callback, string title, string mime)
    {
        Console.WriteLine(title + " (" + mime + "):");
        string path = Console.ReadLine();
        callback(string.IsNullOrEmpty(path) ? null : path);
        return Permission.Granted;
    }

    /// <summary>Decodes the file; with maxSize above 0, scales it down to the nearest pixel so no side exceeds it.</summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true,
        bool generateMipmaps = true, bool linearColorSpace = false)
    {
        Texture2D source = new Texture2D(2, 2);
        if (!source.LoadImage(System.IO.File.ReadAllBytes(imagePath)))
        {
            return null;
        }
        float scale = maxSize > 0 ? Math.Min(1f, (float)maxSize / Math.Max(source.width, source.height)) : 1;
        int w = Math.Max(1, (int)Math.Round(source.width * scale)), h = Math.Max(1, (int)Math.Round(source.height * scale));
        Texture2D result = new Texture2D(w, h);
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                result.SetPixel(x, y, source.GetPixel(x * source.width / w, y * source.height / h));
            }
        }
        return result;
    }
}

namespace Firebase.Analytics
{
    /// <summary>Analytics: each event is recorded and printed.</summary>
    public static class FirebaseAnalytics
    {
        public static readonly List<string> LoggedEvents = new List<string>();

        public static void LogEvent(string name)
        {
            LoggedEvents.Add(name);
            Debug.Log("Analytics event: " + name);
        }
    }
}

namespace SA.Common.Pattern
{
    /// <summary>Instance creates an object named after T, carrying a T, on first use.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour, new()
    {
        static T instance;

        public static T Instance => instance ? instance : instance = new GameObject(typeof(T).Name).AddComponent<T>();
    }
}

namespace SimpleFileBrowser { }

namespace Scripts.ConditionalExpression { }
