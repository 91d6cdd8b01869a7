// Stand-in for UnityEngine's (obsolete) WWW (the Unity engine can't be had here): a GET through
// UnityWebRequest; yield it in a coroutine to wait until it is done.
using System;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            this.url = url;
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public string url { get; }
        public override bool keepWaiting => !request.isDone;
        public byte[] bytes => request.isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0];
        public string text => request.isDone ? request.downloadHandler.text ?? "" : "";

        /// <summary>A new texture decoded from the bytes each time it is read, as in Unity.</summary>
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        public void Dispose() => request.Dispose();
    }
}
