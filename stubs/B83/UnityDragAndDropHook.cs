// Stand-in for B83.Win32's UnityDragAndDropHook (the Windows drag-and-drop hook). No window hook here:
// whoever plays the user "drops" files with the stand-in-only Drop call, which reaches OnDroppedFiles
// while a hook is installed.
using System.Collections.Generic;

namespace B83.Win32
{
    public struct POINT
    {
        public int x, y;
        public POINT(int aX, int aY) { x = aX; y = aY; }
        public override string ToString() => $"({x}, {y})";
    }

    public delegate void DroppedFilesEvent(List<string> aPathNames, POINT aDropPoint);

    public static class UnityDragAndDropHook
    {
        public static event DroppedFilesEvent OnDroppedFiles;

        static int installed;

        /// <summary>Stand-in only: true while at least one InstallHook is not yet undone.</summary>
        public static bool IsInstalled => installed > 0;

        public static void InstallHook() { installed++; }

        public static void UninstallHook() { if (installed > 0) installed--; }

        /// <summary>Stand-in only: drops the files at the point given (0,0 by default). Ignored, as a
        /// drop on the window is, when no hook is installed. Returns whether it was delivered.</summary>
        public static bool Drop(params string[] paths) => DropAt(new POINT(0, 0), paths);

        public static bool DropAt(POINT point, params string[] paths)
        {
            if (!IsInstalled || OnDroppedFiles == null) return false;
            OnDroppedFiles(new List<string>(paths ?? new string[0]), point);
            return true;
        }
    }
}
