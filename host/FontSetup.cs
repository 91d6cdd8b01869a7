// FontSetup: the font resolver PDFsharp 6 needs off Windows. Every family the code names (Arial, Verdana, ...)
// resolves to Debian's DejaVu Sans (package fonts-dejavu-core) in its regular, bold, oblique and bold-oblique
// faces, read from /usr/share/fonts/truetype/dejavu (or the folder in INSPEC_FONT_DIR).
// The start and the tests call FontSetup.Install() before any PDF is made.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Fonts;

public static class FontSetup
{
    private static readonly object Gate = new object();
    private static bool installed;

    public static void Install()
    {
        lock (Gate)
        {
            if (installed) return;
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
            installed = true;
        }
    }

    private sealed class DejaVuFontResolver : IFontResolver
    {
        private readonly Dictionary<string, byte[]> faces = new Dictionary<string, byte[]>();

        private static string FontDir =>
            Environment.GetEnvironmentVariable("INSPEC_FONT_DIR") is string dir && dir.Length > 0
                ? dir : "/usr/share/fonts/truetype/dejavu";

        // Any family falls back to DejaVu Sans; only the style picks the face.
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string face = bold && italic ? "DejaVuSans-BoldOblique"
                : bold ? "DejaVuSans-Bold"
                : italic ? "DejaVuSans-Oblique"
                : "DejaVuSans";
            return new FontResolverInfo(face);
        }

        public byte[] GetFont(string faceName)
        {
            lock (faces)
            {
                if (faces.TryGetValue(faceName, out byte[] data)) return data;
                string path = Path.Combine(FontDir, faceName + ".ttf");
                if (!File.Exists(path))
                    throw new FileNotFoundException("Font file missing (install Debian's fonts-dejavu-core or set INSPEC_FONT_DIR): " + path, path);
                data = File.ReadAllBytes(path);
                faces[faceName] = data;
                return data;
            }
        }
    }
}
