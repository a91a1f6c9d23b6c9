// Stand-in for Unity's textures and renderer: textures hold pixels (rows bottom-up, as in Unity),
// Graphics.Blit copies them, and each camera with a target texture renders at the end of a frame.
using System;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        internal Color[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }

        internal void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Resize(width, height); }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        public void SetPixels(Color[] colors) => colors.CopyTo(pixels, 0);

        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = color;

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];

        /// <summary>Wraps coordinates outside the texture, as Unity's default Repeat mode does.</summary>
        int Index(int x, int y) => ((y % height + height) % height) * width + (x % width + width) % width;

        public void Apply() { }

        /// <summary>Copies a block of RenderTexture.active into this texture at destX, destY.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Texture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    pixels[(destY + y) * width + destX + x] = from.pixels[((int)source.y + y) * from.width + (int)source.x + x];
                }
            }
        }

        /// <summary>Decodes PNG or JPEG bytes into this texture, resized to the image.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(image.Width, image.Height);
            byte[] d = image.Data;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[(height - 1 - i / width) * width + i % width] = new Color32(d[i * 4], d[i * 4 + 1], d[i * 4 + 2], d[i * 4 + 3]);
            }
            return true;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth) { Resize(width, height); }

        public void Release() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            source.pixels.CopyTo(dest.pixels, 0);
            RenderTexture.active = dest;
        }
    }

    public sealed class Camera : Component
    {
        public RenderTexture targetTexture;
        public Color backgroundColor;

        /// <summary>The first camera on an object tagged MainCamera.</summary>
        public static Camera main =>
            Engine.objects.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);

        /// <summary>Clears a source to the background colour and hands it to OnRenderImage on this object.</summary>
        internal void Render()
        {
            if (!targetTexture)
            {
                return;
            }
            RenderTexture source = new RenderTexture(targetTexture.width, targetTexture.height, 24);
            Array.Fill(source.pixels, backgroundColor);
            foreach (Component c in gameObject.components.ToArray())
            {
                Engine.Call(c, "OnRenderImage", source, targetTexture);
            }
        }
    }
}
