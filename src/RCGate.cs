using System;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.RemoteConfig;

public static class RCGate
{
    static Task _initTask;

    static Task EnsureInitializedAsync()
    {
        if (UnityServices.State == ServicesInitializationState.Initialized)
            return Task.CompletedTask;
        // Concurrent callers share one pending initialization; a faulted task stays cached, so
        // later calls fail open.
        return _initTask ??= UnityServices.InitializeAsync();
    }

    // Returns true only if RC says "lock". Fail-open otherwise.
    public static async Task<bool> IsLockedAsync(int timeoutMs = 3000, string keyName = "status", string lockValue = "LOCK")
    {
        try
        {
            await EnsureInitializedAsync();
            // A sign-in failure is ignored so the fetch is still attempted.
            try
            {
                if (!AuthenticationService.Instance.IsSignedIn)
                {
                    await AuthenticationService.Instance.SignInAnonymouslyAsync();
                }
            }
            catch {}

            // Wait for a single FetchCompleted (RC SDK raises an event, not a Task)
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult tolerates the event firing again or after the timeout.
            void Handler(ConfigResponse _) { tcs.TrySetResult(true); }

            RemoteConfigService.Instance.FetchCompleted += Handler;
            try
            {
                RemoteConfigService.Instance.FetchConfigs(new userAttributes(), new appAttributes());

                var completed = await Task.WhenAny(tcs.Task, Task.Delay(timeoutMs));
                if (completed != tcs.Task) return false; // timeout → assume not locked

                var cfg = RemoteConfigService.Instance.appConfig;
                var val = cfg.GetString(keyName, "");
                // Ordinal, case-insensitive: "lock" counts as locked too.
                return string.Equals(val, lockValue, StringComparison.OrdinalIgnoreCase);
            }
            finally
            {
                // Unsubscribes on every path so later fetches never reach this stale handler.
                RemoteConfigService.Instance.FetchCompleted -= Handler;
            }
        }
        catch { return false; } // fail-open
    }

    public struct userAttributes { }
    public struct appAttributes { }
}
