// A plain stand-in for the Unity engine, written for this project: materials, textures, the blit, loading files
// and the UI components. Nothing draws the scene: pictures are blank.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class Material : Object
    {
        public string name;
        public Color color = Color.white;
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Mesh : Object
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public enum TextureFormat { RGBA32 = 4 }

    // Pixels are kept row by row from the bottom, as in the engine.
    public class Texture : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        internal Color[] pixels;

        internal Texture(int width, int height) => Resize(width, height);

        internal void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        /// <summary>
        /// Unity's constructor uses depth for the depth buffer; this stub ignores it.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height) { }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }

        public Color GetPixel(int x, int y) => pixels[y * width + x];

        // Reads from the active render texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            for (int y = 0; y < source.height; y++)
                for (int x = 0; x < source.width; x++)
                    pixels[(destY + y) * width + destX + x] = from.pixels[((int)source.y + y) * from.width + (int)source.x + x];
        }

        public byte[] EncodeToJPG(int quality)
        {
            var data = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                var p = pixels[(height - 1 - i / width) * width + i % width];
                data[4 * i] = Byte(p.r);
                data[4 * i + 1] = Byte(p.g);
                data[4 * i + 2] = Byte(p.b);
                data[4 * i + 3] = Byte(p.a);
            }
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }

        static byte Byte(float v) => (byte)(Math.Clamp(v, 0, 1) * 255 + 0.5f);

        // Takes the size of the image.
        public bool LoadImage(byte[] data)
        {
            var image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            Resize(image.Width, image.Height);
            var d = image.Data;
            for (int i = 0; i < pixels.Length; i++)
                pixels[(height - 1 - i / width) * width + i % width] = new Color(d[4 * i] / 255f, d[4 * i + 1] / 255f, d[4 * i + 2] / 255f, d[4 * i + 3] / 255f);
            // Unity returns false for data it cannot decode; this stub returns true whenever it
            // gets this far.
            return true;
        }
    }

    public static class Graphics
    {
        // Draws source into dest through the material: each pixel times its colour.
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            // Unity runs the material's shader; here no shader runs, and source must hold at least
            // as many pixels as dest.
            for (int i = 0; i < dest.pixels.Length; i++) dest.pixels[i] = source.pixels[i] * mat.color;
        }
    }

    public class WWW : IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url) => request = UnityWebRequest.Get(url);

        public byte[] bytes => request.data;
        public string error => request.error;

        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (error == null) texture.LoadImage(bytes);
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    // Reads file:// URLs from disk.
    public class UnityWebRequest
    {
        internal byte[] data;
        internal string error;

        public static UnityWebRequest Get(string uri)
        {
            var request = new UnityWebRequest();
            try
            {
                request.data = File.ReadAllBytes(uri.Substring("file://".Length));
            }
            catch (IOException e)
            {
                request.error = e.Message;
            }
            return request;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }

    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
    }
}
