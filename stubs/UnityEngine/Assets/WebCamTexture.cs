// Stand-in for UnityEngine's WebCamTexture (the Unity engine can't be had here). The camera is a device:
// its frames come from the image file named by the setting INSPEC_CAMERA_IMAGE (PNG or JPEG, decoded for
// real). The file is read again when the setting or the file changes, so a new picture can be "held up".
using System;
using System.IO;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        const string Setting = "INSPEC_CAMERA_IMAGE";
        const string DeviceName = "Camera (INSPEC_CAMERA_IMAGE)";

        Texture2D frame;
        string framePath;
        DateTime frameTime;

        public WebCamTexture() : this("") { }
        public WebCamTexture(string deviceName) { this.deviceName = deviceName; }

        /// <summary>One device while the setting names an image file, none otherwise.</summary>
        public static WebCamDevice[] devices =>
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable(Setting))
                ? new WebCamDevice[0]
                : new[] { new WebCamDevice { name = DeviceName } };

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public bool videoVerticallyMirrored => false;
        public int videoRotationAngle => 0;

        // Until a frame arrives the size is a 16x16 placeholder, as in Unity.
        public override int width => Refresh()?.width ?? 16;
        public override int height => Refresh()?.height ?? 16;

        public void Play()
        {
            if (devices.Length == 0) { Debug.LogError("WebCamTexture: no camera device (set " + Setting + " to an image file)"); return; }
            isPlaying = true;
        }

        public void Stop() { isPlaying = false; frame = null; framePath = null; }

        public Color[] GetPixels() => Refresh()?.GetPixels() ?? new Color[16 * 16];
        public Color32[] GetPixels32() => Refresh()?.GetPixels32() ?? new Color32[16 * 16];

        // The current frame: the setting's image file, decoded again when it changed.
        Texture2D Refresh()
        {
            if (!isPlaying) return frame;
            string path = Environment.GetEnvironmentVariable(Setting);
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return frame;
            DateTime time = File.GetLastWriteTimeUtc(path);
            if (path == framePath && time == frameTime) return frame;
            framePath = path;
            frameTime = time;
            var tex = new Texture2D(2, 2);
            if (tex.LoadImage(File.ReadAllBytes(path))) frame = tex;
            else Debug.LogError("WebCamTexture: " + path + " is not a PNG or JPEG image");
            return frame;
        }
    }
}
