// Stand-in for the Unity-only pieces of ZXing.Net (Color32LuminanceSource and the Color32 BarcodeReader);
// the decoding itself is the ZXing.Net package's.
using UnityEngine;

namespace ZXing
{
    /// <summary>Luminance from Unity pixels. Unity's pixel rows run bottom-up, so row 0 here is the
    /// last row of the array (the picture's top).</summary>
    public class Color32LuminanceSource : BaseLuminanceSource
    {
        public Color32LuminanceSource(Color32[] pixels, int width, int height) : base(width, height)
        {
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width, dst = y * width;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[src + x];
                    // Fully transparent pixels count as white, as on a page.
                    luminances[dst + x] = c.a == 0 ? (byte)255
                        : (byte)((c.r * RChannelWeight + c.g * GChannelWeight + c.b * BChannelWeight) >> ChannelWeight);
                }
            }
        }

        protected Color32LuminanceSource(byte[] luminanceArray, int width, int height) : base(luminanceArray, width, height) { }

        protected override LuminanceSource CreateLuminanceSource(byte[] newLuminances, int width, int height)
            => new Color32LuminanceSource(newLuminances, width, height);
    }

    /// <summary>ZXing.Net's generic reader, under the name the Unity build has.</summary>
    public class BarcodeReader : BarcodeReaderGeneric
    {
    }
}
