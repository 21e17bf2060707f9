/*
 * Coroutine helpers that fetch a URL with WWW, save the response to a file and report through a
 * delegate. They only run when passed to StartCoroutine; the download completes at the yield, and
 * the file write and callback follow.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class DownloadHelper
{
    public delegate void OnCompleteString(string s);

    public static IEnumerator downloadTextFile(string url, string filePath, OnCompleteString onComplete)
    {
        // Removes the file name from the path to leave its folder, so the folder can be created
        // before the write.
        string directory = filePath.Replace(Path.GetFileName(filePath), string.Empty);
        QuaroNor.Utils.ensureFolderExists(directory);

        WWW www = new WWW(url);
        yield return www;
        // On a request error, nothing is written and the callback receives null.
        string s = www.error == null ? www.text : null;
        if (s != null)
        {
            File.WriteAllText(filePath, s);
        }

        // If the callback itself throws, it is called a second time with null.
        try
        {
            if(onComplete != null)
            onComplete(s);
        }
        catch
        {
            if (onComplete != null)
                onComplete(null);
        }
    }

    public delegate void OnCompleteTexture(Texture texture);

    public static IEnumerator downloadTexture(string url, string filePath, OnCompleteTexture onComplete)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = null;
        try
        {
             // The callback gets the texture before it is saved. The file is always re-encoded as
             // PNG, and this overload creates no folder.
             texture = www.error == null ? www.texture : null;
            if (onComplete != null) onComplete(texture);
        }
        catch
        {
            if (onComplete != null) onComplete(null);
        }

        if(texture != null)
        {
            //write to file
            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(filePath, bytes);
        }
    }

    public delegate void OnComplete(bool isSuccess);

    /// <summary>
    /// This reports false for a request error or a failed write and creates no folder, so the
    /// target directory must already exist.
    /// </summary>
    public static IEnumerator download(string url, string filePath, OnComplete onComplete)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            if (onComplete != null) onComplete(false);
            yield break;
        }
        try
        {
            File.WriteAllBytes(filePath, www.bytes);
            if (onComplete != null) onComplete(true);
        } catch {
            if (onComplete != null) onComplete(false);
        }
    }

    public delegate void OnProgress(WWW www);

    public static IEnumerator download(string url, string filePath, OnProgress onProgress , OnComplete onComplete)
    {
        string directory = filePath.Replace(Path.GetFileName(filePath), string.Empty);
        QuaroNor.Utils.ensureFolderExists(directory);

        WWW www = new WWW(url);
        // onProgress is called with the pending WWW so the caller can poll its progress. It has no
        // null check, so it must be supplied.
        onProgress(www);
        yield return www;

        if(www.error != null)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
        } 
        else
        {
            try
            {
                Debug.Log("Download complete to " + filePath);
                File.WriteAllBytes(filePath, www.bytes);
                if (onComplete != null) onComplete(true);
            }
            catch
            {
                if (onComplete != null) onComplete(false);
            }
        }
    }

}
