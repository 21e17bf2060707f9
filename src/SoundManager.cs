/*
 * Plays game audio from one GameObject: one-shot effects through its AudioSource, piano samples
 * indexed by MIDI number, and a song's mp3 through a second AudioSource created on first use.
 * Effect methods check the sound_fx PlayerPrefs flag on each call. Note playback is gated instead
 * on the current game song being non-encrypted, and mp3 setup on that song being encrypted or
 * absent. Device and downloaded mp3 clips load in coroutines that assign the clip later, so
 * seeking must wait for their callbacks.
 */
using QuaroNor.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace QuaroNor
{
    public class SoundManager : MonoBehaviour
    {
        internal delegate void OnLoadSampleFile(int percent);

        public AudioClip soundJump, soundFail, soundComboLevelIncrease, soundCountingStar, soundNewRecord
                , soundGetCheckPoint, soundGetDiamond, soundComplete, soundBtnDefault, soundBtnPlay;
        public AudioClip soundScoreCounting, soundNewStar, soundGems, soundDailyRewardPopup, soundClaimReward;
        public AudioClip soundPurchaseSuccess, soundEquip, soundCountSingle;


        AudioSource audioSource;
        AudioSource mp3AudioSource;
        AudioClip mp3AudioClip;
        public List<AudioClip> comboLevels;
        List<AudioSource> noteAudioSources = new List<AudioSource>(new AudioSource[numAudioSource]);
        /// <summary>
        /// Has 109 slots so that a MIDI number is its own index; loadSampleFile fills 21 to 108,
        /// the piano range.
        /// </summary>
        List<AudioClip> audioClips = new List<AudioClip>(new AudioClip[109]);
        const int numAudioSource=0;

        /// <summary>
        /// Holds the last percent reported by loadSampleFile. It starts at 0 and is only ever
        /// raised.
        /// </summary>
        int loadingPercent;

        internal bool isSoundFxEnabled
        {
            // A missing key reads as 1, so effects stay on until the setting is saved with another
            // value.
            get { return PlayerPrefs.GetInt("sound_fx", 1) == 1; }
        }

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();

            for (int i = 0; i < numAudioSource; i++)
            {
                AudioSource source = gameObject.AddComponent<AudioSource>();
                noteAudioSources[i] = source;
                source.playOnAwake = false;
            }
        }

        //load note sound
        internal IEnumerator loadSampleFile(OnLoadSampleFile onProgress, System.Action onLoadDone)
        {
            //Load note 
            for (int midi = 21; midi <= 108; midi++)
            {
                audioClips[midi] = Resources.Load<AudioClip>("piano/" + midi);

                // Maps MIDI 21..108 onto 0..100; for example, MIDI 64 gives 43/87 of 100,
                // truncated to 49. Progress is reported and a frame is yielded only when this
                // integer rises, so MIDI 21 itself reports nothing.
                int currentPercent = (int)((midi - 21f) / 87 * 100);

                if (currentPercent > loadingPercent)
                {
                    onProgress(currentPercent);
                    loadingPercent = currentPercent;
                    yield return null;
                }
            }

            onLoadDone();
        }

        public void playSound(AudioClip sound)
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(sound);
        }

        /// <summary>
        /// Static, so UI code can play the click without holding a reference. It does nothing when
        /// no SoundManager is in the scene.
        /// </summary>
        public static void playDefaultSoundOnClick()
        {
            SoundManager sm = FindObjectOfType<SoundManager>();
            if (sm != null)
            {
                sm.playBtnDefaultSound();
            }
        }

        public void PlaySoundFail()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundFail);
        }

        public void PlaySoundJump()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundJump);
        }

        public void playSoundComboLevelIncrease()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundComboLevelIncrease);
        }

        public void playSoundNewRecord()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundNewRecord);
        }

        public void playSoundStar()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundCountingStar);
        }

        public void playSoundCheckPoint()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundGetCheckPoint);
        }

        public void playSoundDiamondClick()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundGetDiamond);
        }

        public void playSoundComplete()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundComplete);
        }

        public void playSoundEquip()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundEquip);
        }

        /// <summary>
        /// Plays only when no game song is set or that song is not encrypted. A zero delay plays
        /// now, a positive delay waits in a coroutine, and a negative delay plays nothing. Notes
        /// ignore the sound_fx flag.
        /// </summary>
        public void playNoteSound(float delay, int noteId, float volume)
        {
            if (GameManager.songData == null || GameManager.songData.isEncrypted == false)
            {
                if (delay == 0)
                {
                    playNoteOn(noteId, volume);
                }
                else if (delay > 0)
                {
                    StartCoroutine(playNoteSoundDelay(delay, noteId, volume));
                }
            }
        }

        IEnumerator playNoteSoundDelay(float delay, int noteId, float volume)
        {
            yield return new WaitForSeconds(delay);
            playNoteOn(noteId, volume);
        }

        void playNoteOn(int noteId, float volume)
        {
            // After loadSampleFile, only slots 21 to 108 hold clips.
            audioSource.PlayOneShot(audioClips[noteId], volume);
        }

        public void cancelPlayingDelayedNotes()
        {
            // StopAllCoroutines also halts any sample or mp3 load started on this component.
            // getMp3SongDuration runs its load on GameSystem.instance, so that load is not
            // affected.
            StopAllCoroutines();
        }

        public void playComboSound(int level)
        {
            if (isSoundFxEnabled)
            {
                // Levels past the end reuse the last clip; with 3 clips, level 7 plays clip 2.
                level = Math.Min(level, comboLevels.Count - 1);
                audioSource.PlayOneShot(comboLevels[level], 0.5f);
            }
        }

        public void playBtnDefaultSound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundBtnDefault);
        }

        public void playBtnPlaySound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundBtnPlay);
        }

        public void playScoreCountingSound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundScoreCounting);
        }

        public void playNewStarSound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundNewStar);
        }

        public void playGemsSound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundGems);
        }

        public void playDailyRewardPopupSound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundDailyRewardPopup);
        }

        public void playClaimRewardSound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundClaimReward);
        }

        public void playPurchaseSuccessSound()
        {
            if (isSoundFxEnabled)
                audioSource.PlayOneShot(soundPurchaseSuccess);
        }

        public void stopSoundEffect()
        {
            audioSource.Stop();
        }        

        /// <summary>
        /// Songs with the local revision load the clip from Resources and call back at once. Other
        /// songs load from persistentDataPath in a coroutine on GameSystem.instance, because a
        /// static method has no component of its own, and call back later. Songs that are not
        /// encrypted never get a callback.
        /// </summary>
        internal static void getMp3SongDuration(SongData songData, FloatCallback callback)
        {
            if (songData.isEncrypted)
            {
                if (songData.revision == SongData.LOCAL_SONG_REVISION)
                {
                    AudioClip clip = Resources.Load<AudioClip>(songData.mp3);
                    callback(clip.length);
                }
                else
                {
                    string url = System.IO.Path.Combine(Application.persistentDataPath, songData.mp3);
                    GameSystem.instance.StartCoroutine(loadDownloadedMp3(url, (clip) => {                      
                        callback(clip.length);
                    }));
                }
            }
        }

        internal void setupMp3Song(SongData songData)
        {
            // Acts only when no game song is set or that song is encrypted. The mp3 source is
            // created once and then reused.
            if (GameManager.songData == null || GameManager.songData.isEncrypted)
            {
                if (mp3AudioSource == null)
                {
                    mp3AudioSource = gameObject.AddComponent<AudioSource>();
                }

                if (!songData.isLoadFromDivece)
                {
                    mp3AudioSource.clip = Resources.Load<AudioClip>(songData.mp3);
                }
                else
                {
                    // The clip is assigned when the coroutine finishes; until then the source
                    // keeps whatever clip it had.
                    StartCoroutine(loadMP3FromDevice(songData.mp3));
                }
            }
        }

        //debug, load from C:\quaroNor and /storage/emulated/0/quaroNor
        IEnumerator loadMP3FromDevice(string url)
        {
            using (WWW songmp3 = new WWW("file:///" + url))
            {
                yield return songmp3;
                // Loaded as a streaming MPEG clip from a local file URL.
                mp3AudioSource.clip = songmp3.GetAudioClip(true, true, AudioType.MPEG);
            }
        }

        internal void playMp3Song()
        {
            if (GameManager.songData == null || GameManager.songData.isEncrypted)
            {
                mp3AudioSource.time = 0;
                mp3AudioSource.Play();
            }
        }

        internal void stopMp3Song()
        {
            if (mp3AudioSource != null)
            {
                mp3AudioSource.Stop();
            }
        }

        internal void seekMp3To(float time)
        {
            if (mp3AudioSource != null)
            {
                // Seeking also starts playback, which is how SongPreviewer starts the mp3.
                mp3AudioSource.time = time;
                mp3AudioSource.Play();
            }
        }

        public void unloadSoundMp3() {
            try {
                // Frees the clip's audio data and removes the source, so the next setup creates a
                // new one. Exceptions, such as when no source exists, are ignored.
                mp3AudioSource.clip.UnloadAudioData();
                Destroy(mp3AudioSource);
                mp3AudioSource = null;
            }
            catch (Exception ex)
            {
            }
        }

        public void pauseSoundMp3()
        {
            try
            {
                // Ignores the error thrown when no mp3 source exists yet.
                mp3AudioSource.Pause();
            }
            catch (Exception ex)
            {
            }
        }

        public void continueSoundMp3()
        {
            try
            {
                mp3AudioSource.Play();
            }
            catch (Exception ex)
            {
            }
        }

        internal void setupDownloadedMp3(SongData songData, System.Action callback)
        {
            if (GameManager.songData == null || GameManager.songData.isEncrypted)
            {
                if (mp3AudioSource == null)
                {
                    mp3AudioSource = gameObject.AddComponent<AudioSource>();
                }

                // songData.mp3 is relative, for example 'encrypted/mp3/abc', and is resolved under
                // persistentDataPath. callback runs after the clip is assigned.
                string url = System.IO.Path.Combine(Application.persistentDataPath, songData.mp3);
                StartCoroutine(loadDownloadedMp3(url, (clip) => {
                    mp3AudioSource.clip = clip;
                    if(callback != null)
                    {
                        callback();
                    }
                }));
            }
        }

        /// <summary>
        /// Static, so getMp3SongDuration can run it on another component. The callback receives the
        /// clip once the request completes.
        /// </summary>
        static IEnumerator loadDownloadedMp3(string filePath, AudioClipCallback callback)
        {
            using (WWW songmp3 = new WWW("file:///" + filePath))
            {
                yield return songmp3;
                if (callback != null)
                {
                    callback(songmp3.GetAudioClip(false, true, AudioType.MPEG));
                }
            }
        }
    }
}
