// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, text info, link hit test): the Unity engine can't be had here.
// Nothing is drawn. Text info (characters, links) is read from the rich text; sizes are a rough estimate
// (characters half the font size wide, lines 1.2 font sizes high, wrapped at the rect's width).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex Tag = new Regex(@"<(/?)([#a-zA-Z][\w-]*)(=""?([^"">]*)""?)?[^<>]*>");

        string content = "";

        public virtual string text
        {
            get => content;
            set
            {
                value ??= "";
                if (value == content) return;
                content = value;
                TMPro_EventManager.TEXT_CHANGED_EVENT.Call(this);
            }
        }

        public float fontSize { get; set; } = 36;
        public bool enableAutoSizing { get; set; }
        public int maxVisibleCharacters { get; set; } = 99999;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }

        /// <summary>The characters and links of the current text, as TMP would lay them out.</summary>
        public TMP_TextInfo textInfo => BuildTextInfo();

        /// <summary>The text without its rich-text tags.</summary>
        public string GetParsedText() => Tag.Replace(content, "");

        public float minHeight => 0;

        /// <summary>Rough estimate: lines (explicit and wrapped at the rect's width) times the line height.</summary>
        public float preferredHeight
        {
            get
            {
                float charWidth = fontSize * 0.5f, width = rectTransform != null ? rectTransform.rect.width : 0;
                int perLine = width > charWidth ? (int)(width / charWidth) : int.MaxValue, lines = 0;
                foreach (var line in GetParsedText().Split('\n'))
                    lines += Math.Max(1, (int)Math.Ceiling(line.Length / (double)perLine));
                return lines * fontSize * 1.2f;
            }
        }

        TMP_TextInfo BuildTextInfo()
        {
            var info = new TMP_TextInfo();
            var links = new List<TMP_LinkInfo>();
            int visible = 0, last = 0, openLink = -1;
            foreach (Match m in Tag.Matches(content))
            {
                visible += m.Index - last;
                last = m.Index + m.Length;
                if (!m.Groups[2].Value.Equals("link", StringComparison.OrdinalIgnoreCase)) continue;
                if (m.Groups[1].Value == "" && openLink < 0)
                {
                    links.Add(new TMP_LinkInfo { linkId = m.Groups[4].Value, linkTextfirstCharacterIndex = visible });
                    openLink = links.Count - 1;
                }
                else if (m.Groups[1].Value == "/" && openLink >= 0)
                {
                    var l = links[openLink];
                    l.linkTextLength = visible - l.linkTextfirstCharacterIndex;
                    links[openLink] = l;
                    openLink = -1;
                }
            }
            visible += content.Length - last;
            info.characterCount = visible;
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            return info;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        /// <summary>No meshes are built here, so there is no vertex data to copy.</summary>
        public TMP_MeshInfo[] CopyMeshInfoVertexData() => new TMP_MeshInfo[0];
    }

    public struct TMP_LinkInfo
    {
        internal string linkId;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        public string GetLinkID() => linkId;
    }

    /// <summary>The mesh of one material of a text; empty here.</summary>
    public struct TMP_MeshInfo { }

    public static class TMP_TextUtilities
    {
        /// <summary>The index in textInfo.linkInfo of the link under the position, or -1. Characters are
        /// placed by the rough estimate: one line per '\n', wrapped at the rect's width, from the
        /// rect's top-left corner (the camera is not needed for overlay canvases and is ignored).</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var rt = text.rectTransform;
            if (rt == null) return -1;
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            float charWidth = text.fontSize * 0.5f, lineHeight = text.fontSize * 1.2f;
            float x = position.x - corners[1].x, y = corners[1].y - position.y;
            if (x < 0 || y < 0) return -1;
            int perLine = rt.rect.width > charWidth ? (int)(rt.rect.width / charWidth) : int.MaxValue;
            int row = (int)(y / lineHeight), col = (int)(x / charWidth), index = -1, r = 0, c = 0;
            string parsed = text.GetParsedText();
            for (int i = 0; i < parsed.Length && index < 0; i++)
            {
                if (c == perLine) { r++; c = 0; }
                if (r == row && c == col && parsed[i] != '\n') index = i;
                if (parsed[i] == '\n') { r++; c = 0; } else c++;
            }
            var links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                if (index >= links[i].linkTextfirstCharacterIndex && index < links[i].linkTextfirstCharacterIndex + links[i].linkTextLength) return i;
            return -1;
        }
    }

    /// <summary>Notification of text changes, as TMP sends them.</summary>
    public static class TMPro_EventManager
    {
        public static readonly FastAction<UnityEngine.Object> TEXT_CHANGED_EVENT = new FastAction<UnityEngine.Object>();
    }

    public class FastAction<A>
    {
        readonly List<Action<A>> actions = new List<Action<A>>();
        public void Add(Action<A> action) => actions.Add(action);
        public void Remove(Action<A> action) => actions.Remove(action);
        public void Call(A a) { foreach (var act in actions.ToArray()) act(a); }
    }
}
