// Stand-in for the StandaloneFileBrowser asset (SFB native file dialogs). No window opens: each dialog
// answers with the paths that whoever plays the user has given (the host's typed command or a test),
// taken in order from a queue; nothing given means the user cancelled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    /// <summary>What a dialog was opened with (stand-in only, so the host can show it).</summary>
    public class FileDialogRequest
    {
        public string Kind;          // "OpenFile", "OpenFolder" or "SaveFile"
        public string Title;
        public string Directory;
        public string DefaultName;
        public ExtensionFilter[] Filters;
        public bool Multiselect;
        public override string ToString() => $"{Kind} \"{Title}\" in {Directory}";
    }

    public static class StandaloneFileBrowser
    {
        static readonly Queue<string[]> answers = new Queue<string[]>();

        /// <summary>Stand-in only: the answer for the next dialog (no paths = cancel).</summary>
        public static void Enqueue(params string[] paths) { lock (answers) answers.Enqueue(paths ?? new string[0]); }

        /// <summary>Stand-in only: sets the answer for the next dialog.</summary>
        public static string[] NextResult { set => Enqueue(value); }

        /// <summary>Stand-in only: asked when the queue is empty (e.g. the host prompting on its console).</summary>
        public static Func<FileDialogRequest, string[]> Responder;

        /// <summary>Stand-in only: the last dialog that was opened.</summary>
        public static FileDialogRequest LastRequest { get; private set; }

        public static void ClearQueue() { lock (answers) answers.Clear(); }

        static string[] Answer(FileDialogRequest request)
        {
            LastRequest = request;
            string[] paths = null;
            lock (answers) if (answers.Count > 0) paths = answers.Dequeue();
            if (paths == null && Responder != null) paths = Responder(request);
            paths = (paths ?? new string[0]).Where(p => !string.IsNullOrEmpty(p)).ToArray();
            return request.Multiselect ? paths : paths.Take(1).ToArray();
        }

        static ExtensionFilter[] Filters(string extension) =>
            string.IsNullOrEmpty(extension) ? null : new[] { new ExtensionFilter("", extension.Split(',')) };

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
            => OpenFilePanel(title, directory, Filters(extension), multiselect);

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
            => Answer(new FileDialogRequest { Kind = "OpenFile", Title = title, Directory = directory, Filters = extensions, Multiselect = multiselect });

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
            => Answer(new FileDialogRequest { Kind = "OpenFolder", Title = title, Directory = directory, Multiselect = multiselect });

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            var paths = Answer(new FileDialogRequest { Kind = "SaveFile", Title = title, Directory = directory, DefaultName = defaultName, Filters = Filters(extension) });
            return paths.Length > 0 ? paths[0] : "";
        }
    }
}
