// Stand-in for the StandaloneFileBrowser asset (SFB native file dialogs). No window opens: each dialog
// answers with the paths that whoever plays the user has given (the host's typed command or a test),
// taken in order from a queue; nothing given means the user cancelled.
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

    public static class StandaloneFileBrowser
    {
        static readonly Queue<string[]> answers = new Queue<string[]>();

        /// <summary>Stand-in only: the answer for the next dialog (no paths = cancel).</summary>
        public static void Enqueue(params string[] paths) { lock (answers) answers.Enqueue(paths ?? new string[0]); }

        static string[] Answer(bool multiselect)
        {
            string[] paths = null;
            lock (answers) if (answers.Count > 0) paths = answers.Dequeue();
            paths = (paths ?? new string[0]).Where(p => !string.IsNullOrEmpty(p)).ToArray();
            return multiselect ? paths : paths.Take(1).ToArray();
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
            => Answer(multiselect);

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
            => Answer(multiselect);

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
            => Answer(multiselect);

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            var paths = Answer(false);
            return paths.Length > 0 ? paths[0] : "";
        }
    }
}
