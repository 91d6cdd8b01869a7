// Stand-in only (no Unity counterpart): the frame loop that Unity's player runs. The host and the tests
// call Reset/Frame/RunFrames/RunUntil; it pumps the main-thread SynchronizationContext and sends messages.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static MainThreadContext context = new MainThreadContext();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal;

        /// <summary>Advance Time by the real elapsed time (host) instead of FixedStep per frame (tests).</summary>
        public static bool UseRealTime { get; set; }
        public static float FixedStep { get; set; } = 1f / 60f;
        /// <summary>Set by Application.Quit: the host ends its loop.</summary>
        public static bool QuitRequested { get; private set; }
        /// <summary>Raised each frame after Update and the coroutines, before LateUpdate (tweens hook here).</summary>
        public static event Action Updating;

        public static IEnumerable<GameObject> RootObjects => EngineCore.Roots();
        public static SynchronizationContext Context => context;

        /// <summary>Destroys every object and starts over: time 0, no pending work, settings re-read from the
        /// environment, PlayerPrefs reloaded. Registered scenes are kept.</summary>
        public static void Reset()
        {
            Install();
            EngineCore.DestroyAll();
            CoroutineRunner.Clear();
            SceneManager.ResetScenes();
            Time.Reset(FixedStep);
            Application.Reload();
            PlayerPrefs.Reload();
            Resources.Clear();
            QuitRequested = false;
            context = new MainThreadContext();
            Install();
            lastReal = clock.Elapsed.TotalSeconds;
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Install();
            context.Pump();
            SceneManager.ProcessPendingLoads();
            EngineCore.RunStarts();
            EngineCore.RunMessage("FixedUpdate");
            EngineCore.RunMessage("Update");
            CoroutineRunner.ResumeWaiting();
            try { Updating?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            EngineCore.RunMessage("LateUpdate");
            EngineCore.ProcessDestroys(); // as in Unity: objects are gone before rendering and WaitForEndOfFrame
            CoroutineRunner.ResumeEndOfFrame();
            double now = clock.Elapsed.TotalSeconds, elapsed = now - lastReal;
            lastReal = now;
            if (UseRealTime) Time.Advance((float)elapsed, elapsed);
            else Time.Advance(FixedStep, FixedStep);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds (checked before each frame); false if it never did.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            EngineCore.SendToAll("OnApplicationQuit");
        }

        static void Install()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }
    }
}
