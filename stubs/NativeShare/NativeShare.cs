// Stand-in for the NativeShare plugin: a share is recorded (text and file) and logged; no share sheet here.
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
    public static readonly List<KeyValuePair<string, string>> shares = new List<KeyValuePair<string, string>>();

    // Stand-in only: nothing shared.
    public static void standInReset()
    {
        shares.Clear();
    }

    public static void Share(string body, string filePath = null, string url = null, string subject = "", string mimeType = "text/html", bool chooser = false, string chooserText = "")
    {
        shares.Add(new KeyValuePair<string, string>(body, filePath));
        Debug.Log("NativeShare: " + body + " [" + filePath + ", " + mimeType + "]");
    }
}
