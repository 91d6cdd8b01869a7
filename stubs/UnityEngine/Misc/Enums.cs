// Stand-in for UnityEngine's enums the code names: KeyCode, TextureFormat, RenderMode, OperatingSystemFamily (the Unity engine can't be had here).
namespace UnityEngine
{
    // Values follow the ASCII-like numbering Unity uses.
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public enum RenderMode { ScreenSpaceOverlay = 0 }

    public enum OperatingSystemFamily { Other = 0, Windows = 2 }
}
