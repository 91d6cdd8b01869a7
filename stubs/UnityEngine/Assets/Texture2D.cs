// Stand-in for UnityEngine's Texture2D and ImageConversion (the Unity engine can't be had here).
// Pixels live in memory as RGBA bytes, row 0 at the bottom as in Unity; PNG/JPEG are decoded with
// StbImageSharp and encoded with StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        int w, h;
        byte[] rgba;
        TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and only one level of pixels exists, whereas Unity allocates a
        /// mipmap chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width <= 0 || height <= 0) throw new ArgumentException($"Texture2D: invalid size {width}x{height}");
            format = textureFormat;
            w = width; h = height;
            rgba = new byte[w * h * 4];
            // A fresh texture holds opaque black in a format without alpha, transparent black otherwise.
            if (!HasAlpha) Fill(new Color32(0, 0, 0, 255));
        }

        public override int width => w;
        public override int height => h;

        static Texture2D white;
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4) { name = "white" };
                    white.Fill(new Color32(255, 255, 255, 255));
                }
                return white;
            }
        }

        /// <summary>
        /// Only RGB24 counts as lacking alpha, and every other format keeps four full bytes per
        /// pixel here; Unity stores each format in its own layout and precision.
        /// </summary>
        bool HasAlpha => format != TextureFormat.RGB24;

        void Fill(Color32 c)
        {
            for (int i = 0; i < rgba.Length; i += 4) { rgba[i] = c.r; rgba[i + 1] = c.g; rgba[i + 2] = c.b; rgba[i + 3] = c.a; }
        }

        // ---- pixels

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whatever the wrap mode; Unity
            // clamps or repeats them according to the texture's wrap mode.
            x = Math.Clamp(x, 0, w - 1); y = Math.Clamp(y, 0, h - 1);
            int i = (y * w + x) * 4;
            return new Color32(rgba[i], rgba[i + 1], rgba[i + 2], rgba[i + 3]);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            Put((y * w + x) * 4, color);
        }

        void Put(int i, Color32 c)
        {
            rgba[i] = c.r; rgba[i + 1] = c.g; rgba[i + 2] = c.b; rgba[i + 3] = HasAlpha ? c.a : (byte)255;
        }

        public Color[] GetPixels() => GetPixels(0, 0, w, h);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var result = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++)
                    result[row * blockWidth + col] = GetPixel(x + col, y + row);
            return result;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("SetPixels: array is smaller than the block");
            for (int row = 0; row < blockHeight; row++)
                for (int col = 0; col < blockWidth; col++)
                    Put(((y + row) * w + x + col) * 4, colors[row * blockWidth + col]);
        }

        public Color32[] GetPixels32()
        {
            var result = new Color32[w * h];
            for (int p = 0, i = 0; p < result.Length; p++, i += 4)
                result[p] = new Color32(rgba[i], rgba[i + 1], rgba[i + 2], rgba[i + 3]);
            return result;
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < w * h) throw new ArgumentException("SetPixels32: array is smaller than the texture");
            for (int p = 0; p < w * h; p++) Put(p * 4, colors[p]);
        }

        void CheckBlock(int x, int y, int bw, int bh)
        {
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h)
                throw new ArgumentException($"Texture2D: block ({x},{y},{bw},{bh}) is outside {w}x{h}");
        }

        // Nothing is uploaded to a GPU here: the pixels are already where they are read from.
        public void Apply() { }

        // ---- image files

        /// <summary>Decodes PNG or JPEG bytes into this texture, resizing it; false if the bytes are no image.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null || img.Data == null) return false;
            // Loaded images always become RGBA32 here, while Unity loads JPG data as RGB24 and PNG
            // data as ARGB32.
            format = TextureFormat.RGBA32;
            w = img.Width; h = img.Height;
            rgba = FlipRows(img.Data, w, h, 4); // image files store the top row first
            return true;
        }

        public byte[] EncodeToPNG()
        {
            int comp = HasAlpha ? 4 : 3;
            byte[] pixels = FlipRows(HasAlpha ? rgba : DropAlpha(rgba), w, h, comp);
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(pixels, w, h, HasAlpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            byte[] pixels = FlipRows(DropAlpha(rgba), w, h, 3);
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(pixels, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, Math.Clamp(quality, 1, 100));
            return ms.ToArray();
        }

        static byte[] DropAlpha(byte[] src)
        {
            var dst = new byte[src.Length / 4 * 3];
            for (int i = 0, j = 0; i < src.Length; i += 4, j += 3) { dst[j] = src[i]; dst[j + 1] = src[i + 1]; dst[j + 2] = src[i + 2]; }
            return dst;
        }

        static byte[] FlipRows(byte[] src, int width, int height, int comp)
        {
            int stride = width * comp;
            var dst = new byte[src.Length];
            for (int row = 0; row < height; row++)
                Buffer.BlockCopy(src, row * stride, dst, (height - 1 - row) * stride, stride);
            return dst;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(Texture2D tex, byte[] data) => tex.LoadImage(data);
    }
}
