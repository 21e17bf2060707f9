// Shared plumbing of the SDK stand-ins (stands in for no SDK itself): records and logs events, and runs an SDK's answer after the current frame, as the device SDKs answer after the call has returned.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class SdkStandIn
{
    private static readonly List<Action> pending = new List<Action>();
    private static bool hooked;

    internal static void record(List<KeyValuePair<string, IDictionary<string, object>>> log, string sdk, string name, IDictionary<string, object> parameters)
    {
        var copy = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters);
        lock (log) log.Add(new KeyValuePair<string, IDictionary<string, object>>(name, copy));
        Debug.Log(sdk + " event " + name + " {" + string.Join(", ", copy.Select(p => p.Key + "=" + p.Value)) + "}");
    }

    internal static void later(Action answer)
    {
        lock (pending)
        {
            if (!hooked)
            {
                EngineHost.afterFrame += run;
                hooked = true;
            }
            pending.Add(answer);
        }
    }

    // EngineHost.Reset drops the answers still due, so none reaches the next session.
    internal static void clear()
    {
        lock (pending) pending.Clear();
    }

    private static void run()
    {
        Action[] due;
        lock (pending)
        {
            due = pending.ToArray();
            pending.Clear();
        }
        foreach (Action answer in due)
        {
            try { answer(); }
            catch (Exception e) { Debug.LogError(e.ToString()); }
        }
    }
}
