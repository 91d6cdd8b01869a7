// Stand-in for UnityEngine's Screen (the Unity engine can't be had here): the window's size comes from
// the settings INSPEC_SCREEN_W / INSPEC_SCREEN_H (default 1920x1080).
using System;

namespace UnityEngine
{
    public static class Screen
    {
        static readonly int w = Setting("INSPEC_SCREEN_W", 1920);
        static readonly int h = Setting("INSPEC_SCREEN_H", 1080);

        public static int width => w;
        public static int height => h;
        public static bool fullScreen { get; set; }

        static int Setting(string name, int fallback) =>
            int.TryParse(Environment.GetEnvironmentVariable(name), out int v) && v > 0 ? v : fallback;
    }
}
