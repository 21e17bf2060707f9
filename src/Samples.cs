/*
 * Loads a fixed file from streaming assets and logs the notes built from it. Start reads the
 * file's bytes through a WWW request coroutine. The bytes then go to NoteGeneration with the KHO
 * difficulty, which logs the note count and a JSON dump on success or the error text on failure.
 */
using Pathfinding.Serialization.JsonFx;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Evvezo.Data;

public class Samples : MonoBehaviour
{
    static System.Action<List<NoteData>> callbackPath;
    static System.Action<string> callbackError;
    void Start()
    {
        Load();
    }
    void Update()
    {

    }
    public void Load()
    {
        var fileName = "AllInMyHead.mid.encrypted";
        var path = Application.streamingAssetsPath + "/" + fileName;
        print("path = " + path);

        StartCoroutine(LoadFileForAndroid(path, (res) => {
            Debug.LogError("kich thuoc file android:" + res.Length);
            LoadContent(res);
        }));
    }
    /// <summary>
    /// Reads through WWW because the streaming assets path can be a URL that file APIs cannot open,
    /// as inside an Android package. The callback receives the bytes once the request completes.
    /// </summary>
    public IEnumerator LoadFileForAndroid(string url,System.Action<byte []> callback)
    {
        var www = new WWW(url);
        yield return www;
        callback(www.bytes);
    }
    public  void LoadContent(byte[] data)
    {
        NoteGeneration.LoadFileContent(data, Difficulty.KHO, resSucess =>
        {
            Debug.LogError(resSucess.Count);
            Debug.LogError(JsonWriter.Serialize(resSucess));
        }, resError => {
            Debug.LogError("Error:" + resError);
        });
    }
    /// <summary>
    /// Returns null for a null or empty path or a missing file; otherwise it returns the whole
    /// file's bytes.
    /// </summary>
    public static byte[] LoadFile(string filePath)
    {
        if (filePath == null || filePath.Length == 0)
        {
            return null;
        }
        if (File.Exists(filePath))
        {
            return File.ReadAllBytes(filePath);
        }
        return null;
    }
}
