/*
 * Decides whether a change to an object id should be queued and sent or ignored. It remembers, per
 * id, whether the last sighting came from the server or from a local edit, and when. Decide
 * ignores everything until a sync time is recorded on the local realm object with key 0. After
 * that it sweeps stale entries and compares the call with the stored entry. All state is static,
 * so every caller shares one map.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using Realms;
using Object = UnityEngine.Object;
using Realms.Sync;

internal static class Ledger {
    public enum Source { Server, Local }
    public enum Decision { Ignore, EnqueueAndSend }

    /// <summary>
    /// One remembered sighting: who it came from and its realtimeSinceStartup in seconds.
    /// </summary>
    private struct Entry { public Source lastSource; public float seenAt; }

    private static readonly Dictionary<string, Entry> _map = new();
    /// <summary>
    /// Starts at zero, so the first Decide that finds a non-empty map sweeps; each sweep then moves
    /// this TTL seconds ahead.
    /// </summary>
    private static float _nextSweep = 0f;
    private const float TTL = 10f;
    
    private const float ECHO_SUPPRESSION = 2f;       // seconds

    public static Decision Decide(string id, Source who) {

        // A sync time still at DateTimeOffset.MinValue means no sync has been recorded, so the
        // change is ignored and nothing is added to the map.
        if (InspecRealm.instance.CurrentRealm.Find<RealmLocalObject>(0).LastSyncTimeInUTC == DateTimeOffset.MinValue) {
            Debug.Log("Debounced - first");
            return Decision.Ignore;
        }
        
        float now = Time.realtimeSinceStartup;

        // periodic sweep
        if (_map.Count > 0 && now - _nextSweep > 0) {
            Sweep(now);
        }

        if (_map.TryGetValue(id, out var e)) {
            // Server echo of our own recent local edit
            if (e.lastSource == Source.Local && who == Source.Server) {
                Debug.Log("#  Considered echo "+id);
                _map[id] = new Entry { lastSource = Source.Server, seenAt = now };  // mark server handled
                return Decision.Ignore;
            }

            // Second local call in the suppression window  →  treat as server echo
            if (e.lastSource == Source.Server && who == Source.Local) {
                // Example: a server sighting at 5.0 and a local call at 6.5 give Δ 1.5 < 2, so the
                // call is ignored and seenAt becomes 6.5; a local call at 9.0 after a server
                // sighting at 5.0 gives Δ 4 and is sent unless serverWrite is set.
                float delta = now - e.seenAt;
                if (delta < ECHO_SUPPRESSION) {
                    _map[id] = new Entry { lastSource = Source.Server, seenAt = now };
                    return Decision.Ignore;         
                } else {
                    if (RealmLocal.serverWrite) {
                        _map[id] = new Entry { lastSource = Source.Server, seenAt = now };
                        return Decision.Ignore;         
                    }
                    Debug.Log($"# Real edit {id} after suppression window (Δ={delta} ms)");
                    _map[id] = new Entry { lastSource = Source.Local, seenAt = now };                        // register real edit
                    return Decision.EnqueueAndSend;
                }
            }
            // Local after Local and Server after Server land here without refreshing seenAt, so a
            // repeat local edit is ignored until the entry is swept or replaced.
            return Decision.Ignore;
        }

        // First sighting
        _map[id] = new Entry { lastSource = who, seenAt = now };

        return who == Source.Local
            ? Decision.EnqueueAndSend      // first local edit
            : Decision.Ignore;        // first server edit we have not seeen
    }

    private static void Sweep(float now) {
        _nextSweep = now + TTL;
        // The expired keys are copied with ToList before removal, because a dictionary cannot be
        // changed while it is being enumerated.
        foreach (string k in _map.Keys.Where(k => now - _map[k].seenAt > TTL).ToList()) {
            _map.Remove(k);
        }
    }
}
