// Stand-in for the iTween package (not available here): MoveTo follows a path over simulated time, then sends the oncomplete message.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutQuad, easeOutSine, easeOutExpo }

    Vector3[] given, path;
    float time, elapsed;
    EaseType ease;
    GameObject completeTarget;
    string complete;
    object completeParams;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        // An odd trailing argument is silently dropped here, whereas iTween logs an error and
        // returns null.
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    // Keys are case-insensitive; a newer MoveTo replaces one still running on the object.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var h = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        foreach (var old in target.GetComponents<iTween>()) { old.enabled = false; Destroy(old); }
        var t = target.AddComponent<iTween>();
        // Only the path is read as the destination here, and keys such as position, speed, delay
        // and looptype are ignored, though iTween honours them.
        t.given = (Vector3[])h["path"];
        t.time = h["time"] == null ? 1 : Convert.ToSingle(h["time"]);
        var e = h["easetype"];
        t.ease = e == null ? EaseType.easeOutExpo : e is EaseType et ? et : (EaseType)Enum.Parse(typeof(EaseType), e.ToString(), true);
        t.completeTarget = h["oncompletetarget"] as GameObject ?? target;
        t.complete = h["oncomplete"] as string;
        t.completeParams = h["oncompleteparams"];
    }

    void Update()
    {
        if (path == null)
        {
            path = new Vector3[given.Length + 1];
            path[0] = transform.position;
            given.CopyTo(path, 1);
        }
        elapsed += Time.deltaTime;
        float r = time > 0 ? Math.Min(elapsed / time, 1) : 1, u = r;
        switch (ease)
        {
            case EaseType.easeOutQuad: u = u * (2 - u); break;
            case EaseType.easeOutSine: u = (float)Math.Sin(u * Math.PI / 2); break;
            default: u = 1 - (float)Math.Pow(2, -10 * u); break;
        }
        transform.position = PointAt(r < 1 ? u : 1);
        if (r < 1) return;
        enabled = false;
        Destroy(this);
        if (complete != null && completeTarget != null)
            completeTarget.SendMessage(complete, completeParams, SendMessageOptions.DontRequireReceiver);
    }

    // Piecewise-linear along the path, by length.
    Vector3 PointAt(float u)
    {
        float total = 0;
        for (int i = 1; i < path.Length; i++) total += Vector3.Distance(path[i - 1], path[i]);
        float d = u * total;
        for (int i = 1; i < path.Length; i++)
        {
            float l = Vector3.Distance(path[i - 1], path[i]);
            if (l > 0 && d <= l) return Vector3.Lerp(path[i - 1], path[i], d / l);
            d -= l;
        }
        return path[path.Length - 1];
    }
}
