/*
 * Makes a song's files ready before a callback runs. Bundled songs and songs already cached at the
 * current revision call back at once. Otherwise the audio and track files download in parallel
 * coroutines on GameSystem.instance while an additively loaded loading scene shows progress. Flags
 * shared by both completion handlers decide when both are done, and the stored revision and
 * callback are applied only then. The class also keeps ad-unlock flags per song in PlayerPrefs.
 */
using QuaroNor.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuaroNor
{
    public class SongHelper
    {
        public const string PREFS_KEY_UNLOCKED_BY_ADS = "prefs_unlocked_by_ads";

        /// <summary>
        /// Only one pending callback is kept, so a second download started before the first
        /// finishes replaces it.
        /// </summary>
        static System.Action downloadCallback;

        static DownloadHelper.OnProgress onProgress;
        static System.Action OnError;

        public static void loadSong(SongData songData, System.Action callback)
        {
            print("loadSong: " + songData.file);
            // Songs marked with LOCAL_SONG_REVISION need no file checks.
            if(songData.revision == SongData.LOCAL_SONG_REVISION)
            {
                print("load song local");
                callback();
            }
            else
            {
                string pathDataTrack = Path.Combine(Application.persistentDataPath, songData.file);
                string pathDataSong = Path.Combine(Application.persistentDataPath, songData.mp3);
                // A song counts as cached only if its track file exists and its stored revision
                // matches; the audio file's presence is not checked. Any revision change causes a
                // fresh download.
                if (File.Exists(pathDataTrack) && songData.revision == PlayerPrefs.GetInt("revision_" + songData.file, 0))
                {
                    print("load downloaded file");
                    callback();
                }
                else
                {
                    downloadCallback = callback;
                    print("download file");
                    // These locals are captured by both completion lambdas. Each lambda sets its
                    // own flag and ORs in its failure, so the second lambda to fire sees both
                    // flags set and the combined result. For example, if the audio fails first,
                    // the call gets (false, track false, audio true) and only logs. If the track
                    // then succeeds, failedFile stays true and the call gets (false, true, true),
                    // which closes the dialog and shows the error.
                    bool completeFileTrack = false;
                    bool completeFileAudio = false;
                    bool failedFile = false;
                    //run coroutine
                    GameSystem.instance.StartCoroutine(showDialogDownloadProgress(songData.title));
                    // Only the audio download uses the progress overload, so the bar reflects the
                    // audio file alone.
                    GameSystem.instance.StartCoroutine(DownloadHelper.download(songData.urlAudio, pathDataSong, (www) =>
                    {
                        GameSystem.instance.StartCoroutine(showLoadingProgress(www));
                    }, (isSuccess) =>
                    {
                        completeFileAudio = true;
                        failedFile = failedFile || !isSuccess;
                        onDownloadComplete(songData, !failedFile, completeFileTrack, completeFileAudio);
                    }));
                    Debug.Log(songData.urlTrack);
                    GameSystem.instance.StartCoroutine(DownloadHelper.download(songData.urlTrack, pathDataTrack, (isSuccess) =>
                    {
                        completeFileTrack = true;
                        failedFile = failedFile || !isSuccess;
                        onDownloadComplete(songData, !failedFile, completeFileTrack, completeFileAudio);
                    }));
                }
            }
        }

        static IEnumerator showDialogDownloadProgress(string songTitle)
        {
            // The title can only be set after the additive scene has finished loading and its
            // LoadingProgress exists.
            yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/LoadingSong", LoadSceneMode.Additive);
            //show title song
            GameObject.FindObjectOfType<LoadingProgress>().setSongTitle(songTitle);
        }
        static void onDownloadComplete(SongData songData, bool isSuccess , bool completeFileTrack, bool completeFileAudio)
        {
            if (isSuccess)
            {
                if(completeFileAudio && completeFileTrack)
                {
                    // The revision is stored only once both files have finished and neither
                    // failed, so a partial download is fetched again next time.
                    PlayerPrefs.SetInt("revision_" + songData.file, songData.revision);
                    GameObject.FindObjectOfType<LoadingProgress>().closeDialog(() => {
                        if (downloadCallback != null)
                        {
                            downloadCallback();
                        }
                    });
                }
                else
                {
                    //wait for another file
                    print("wait for another file");
                }
            }
            else
            {
                print("download track file error");
                // The error dialog waits until both downloads have reported. Songbook.isAnimating,
                // however, is cleared on every failing report.
                if (completeFileAudio && completeFileTrack)
                {
                    GameObject.FindObjectOfType<LoadingProgress>().closeDialog(null);
                    DialogUtil.showDialogConfirm(Lean.Localization.LeanLocalization.GetTranslationText("error"), Lean.Localization.LeanLocalization.GetTranslationText("network_error_msg"), Lean.Localization.LeanLocalization.GetTranslationText("ok"));
                }
                if (GameObject.FindObjectOfType<Songbook>() != null)
                {
                    GameObject.FindObjectOfType<Songbook>().isAnimating = false;
                }
            }
        }

        static IEnumerator showLoadingProgress(WWW www)
        {
            // Polls every 0.1 seconds and pushes progress, from 0 to 1, to the dialog whenever one
            // is found.
            while (!www.isDone)
            {
                print("download progress = " + www.progress);
                if(GameObject.FindObjectOfType<LoadingProgress>() != null)
                {
                    GameObject.FindObjectOfType<LoadingProgress>().setProgress(www.progress);
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        public static void cancelDownload()
        {
            // This stops every coroutine on GameSystem.instance, not only the downloads, and
            // leaves the loading dialog open.
            GameSystem.instance.StopAllCoroutines();
        }

        static void print(object obj)
        {
            Debug.Log(obj);
        }

        public static bool isUnlockedByWatchingAds(string songId)
        {
            // The key is the prefix joined directly to the song id, and a stored 1 means unlocked.
            return PlayerPrefs.GetInt(PREFS_KEY_UNLOCKED_BY_ADS + songId, 0) == 1;
        }

        public static void setUnlockedByWatchingAds(string songId)
        {
            PlayerPrefs.SetInt(PREFS_KEY_UNLOCKED_BY_ADS + songId, 1);
            PlayerPrefs.Save();
            ParseClient.addUnlockedSong(songId);
        }

        public static void unlockAdSongsInLocal(List<string> songIds)
        {
            // Unlike setUnlockedByWatchingAds, this only sets local flags and does not call
            // ParseClient. A null or empty list writes nothing.
            if(songIds != null && songIds.Count > 0)
            {
                foreach (string songId in songIds)
                {
                    PlayerPrefs.SetInt(PREFS_KEY_UNLOCKED_BY_ADS + songId, 1);
                }
                PlayerPrefs.Save();
            }
        }
    }
}
