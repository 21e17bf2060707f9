/*
 * A song-list item that shows a title and a disc, animates in and out, plays a looping preview
 * with the disc pulsing on each note, and starts gameplay when its play button is pressed. setData
 * stores the song. setDisappeared sets the shrunken, transparent state that zoomIn animates from.
 * The preview button toggles previewTheSong and onPreviewStop, which share isPreviewing,
 * isPausedByUser and one reused previewData. Encrypted songs are tracked by a coroutine that walks
 * note times and restarts the preview after the last note; other songs report note gaps through
 * previewData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace QuaroNor.UI
{
    public class ItemNextSong : MonoBehaviour
    {
        public Text title;
        public Transform disc;
        public Transform buttonPlay;
        public RotateOverTime discRotateOverTime;
        public Transform discZoomingBg;
        public GameObject iconPlaying;
        public GameObject iconUnplaying;

        private SongData songData;
        private bool isPreviewing = false;
        /// <summary>
        /// Set when the user stops a preview, so previewTheSong does nothing until the button is
        /// pressed again.
        /// </summary>
        private bool isPausedByUser = false;

        /// <summary>
        /// Created on the first successful load and reused on later plays.
        /// </summary>
        private PreviewData previewData;

        /// <summary>
        /// Needs a CanvasGroup on both disc and buttonPlay, the same components that zoomIn and
        /// zoomOut fade.
        /// </summary>
        internal void setDisappeared()
        {
            disc.transform.localScale = Vector3.one * 0.2f;
            title.transform.localScale = Vector3.one * 0.2f;
            buttonPlay.transform.localScale = Vector3.one * 0.2f;
            
            disc.GetComponent<CanvasGroup>().alpha = 0f;
            title.color = new Vector4(1f, 1f, 1f, 0f);
            buttonPlay.GetComponent<CanvasGroup>().alpha = 0f;
        }

        /// <summary>
        /// The parts are staggered: the disc starts at once, the title at 0.15 s and the button at
        /// 0.21 s. onComplete runs when the button scale ends at 0.51 s.
        /// </summary>
        public void zoomIn(TweenCallback onComplete)
        {
            float duration = 0.3f;
            disc.DOScale(1f, duration);
            disc.GetComponent<CanvasGroup>().DOFade(1f, duration);
            title.transform.DOScale(1f, duration).SetDelay(0.5f * duration);
            title.DOFade(1f, duration).SetDelay(0.5f * duration);
            buttonPlay.GetComponent<CanvasGroup>().DOFade(1f, duration).SetDelay(0.7f * duration);
            buttonPlay.transform.DOScale(1f, duration).SetDelay(0.7f * duration).OnComplete(onComplete);
        }

        /// <summary>
        /// Runs in reverse order: the button starts at once, the title at 0.06 s and the disc at
        /// 0.14 s. onComplete is tied to the disc, which ends last at 0.34 s.
        /// </summary>
        public void zoomOut(TweenCallback onComplete)
        {
            float duration = 0.2f;
            disc.DOScale(0.2f, duration).SetDelay(0.7f * duration).OnComplete(onComplete);
            disc.GetComponent<CanvasGroup>().DOFade(0f, duration).SetDelay(0.7f * duration);
            title.transform.DOScale(0.2f, duration).SetDelay(0.3f * duration);
            title.DOFade(0f, duration).SetDelay(0.3f * duration);
            buttonPlay.GetComponent<CanvasGroup>().DOFade(0f, duration);
            buttonPlay.transform.DOScale(0.2f, duration);
        }

        public void setData(SongData data)
        {
            songData = data;
            title.text = data.title;
        }

        public void onClickButtonPlay()
        {
            FindObjectOfType<SoundManager>().playBtnPlaySound();
            // Flagging the songbook as animating makes onClickButtonPreview ignore clicks while
            // the game loads.
            FindObjectOfType<Songbook>().isAnimating = true;
            SongHelper.loadSong(songData, delegate () {
                GameManager.songData = songData;
                StartCoroutine(loadGameplayScene());
            });
        }

        /// <summary>
        /// The scene is loaded additively, so the current scene stays loaded. It waits 0.7 s after
        /// disappearNDestroy is called.
        /// </summary>
        private IEnumerator loadGameplayScene()
        {
            GameManager.setGameMode(GameManager.MODE_NOMAL);

            FindObjectOfType<Songbook>().disappearNDestroy(null);

            yield return new WaitForSeconds(0.7f);

            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/PlatformJumper", LoadSceneMode.Additive);
        }

        public void onClickButtonPreview()
        {
            Songbook songbook = FindObjectOfType<Songbook>();
            // A missing songbook or one that is animating blocks both starting and stopping.
            if (songbook == null || songbook.isAnimating)
            {
                return;
            }

            if (isPreviewing)
            {
                isPausedByUser = true;
                onPreviewStop();
                SongPreviewer.instance.stop();
            }
            else
            {
                isPausedByUser = false;
                previewTheSong();
            }
        }

        public void previewTheSong()
        {
            // Guards against a second play while one is running and against resuming after a user
            // stop.
            if (isPreviewing || isPausedByUser)
            {
                return;
            }
            SongHelper.loadSong(songData, delegate () {
                isPreviewing = true;
                if(previewData == null)
                {
                    // The delegate passed here calls onPreviewStop, so the icons and flags reset
                    // when the previewer reports a stop.
                    previewData = SongPreviewer.createPreviewData(songData, null, delegate () {
                        onPreviewStop();
                    }, true);
                }
                // Assigned on every play, so note tracking restarts each time the preview resumes.
                previewData.onResume = trackPlayingNotes;
                SongPreviewer.instance.play(previewData);
                discRotateOverTime.enabled = true;

                iconUnplaying.SetActive(false);
                iconPlaying.SetActive(true);
            });
        }

        /// <summary>
        /// Encrypted songs are parsed here, from the encrypted file for the local revision or from
        /// the downloaded data otherwise, and tracked by a coroutine. Other songs pass each
        /// time-to-next-note to zoomDiscBg through previewData.
        /// </summary>
        private void trackPlayingNotes()
        {
            if (songData.isEncrypted)
            {
                if(songData.revision == SongData.LOCAL_SONG_REVISION)
                {
                    SongModel.Song song = SongModel.Song.fromEncryptedFile(songData.file, false);
                    StartCoroutine(trackEncryptedSong(song));
                }
                else
                {
                    SongModel.Song song = SongModel.Song.fromDownloadedFile(songData);
                    StartCoroutine(trackEncryptedSong(song));
                }
            }
            else
            {
                previewData.trackPlayingNotes(delegate (float timeToNextNote) {
                    zoomDiscBg(timeToNextNote);
                });
            }
        }

        private IEnumerator trackEncryptedSong(SongModel.Song song)
        {
            // playedNoteIndexes[0] holds the last note counted as played. Seeding it with 0 makes
            // the first check look at note 1.
            List<SongModel.Note> notes = song.tracks[0].notes;
            if(previewData.playedNoteIndexes == null)
            {
                previewData.playedNoteIndexes = new List<int>();
                previewData.playedNoteIndexes.Add(0);
            }
            while (true)
            {
                //check to zoom disc bg
                float elapsedTime = previewData.time;
                int nextIndex = previewData.playedNoteIndexes[0] + 1;
                // A note counts as played 0.1 s after its time. For notes at 1.0, 1.5 and 2.2,
                // note 1 passes once the time reaches 1.6, and the pulse uses the 0.7 s gap to
                // note 2.
                if (nextIndex < notes.Count && elapsedTime >= notes[nextIndex].time + 0.1f)
                {
                    previewData.playedNoteIndexes[0] = nextIndex;
                    if(nextIndex < notes.Count - 1)
                    {
                        zoomDiscBg(notes[nextIndex+1].time - notes[nextIndex].time);
                    }
                    else
                    {
                        // After the last note: a fixed 1 s pulse and a 0.5 s pause, then the
                        // preview is stopped and reset. The index is set to -1 so the next run
                        // starts from note 0, and a restart is scheduled.
                        zoomDiscBg(1f);
                        yield return new WaitForSeconds(0.5f);
                        SongPreviewer.instance.stopAndDispatchStopEvent();
                        previewData.reset();
                        previewData.playedNoteIndexes[0] = -1;
                        StartCoroutine(restartPreview());
                        
                        yield break;
                    }
                }
                yield return null;
            }
        }

        private void zoomDiscBg(float timeToNextNote)
        {
            // Killing running tweens first keeps quick notes from stacking pulses.
            DOTween.Kill(discZoomingBg, false);
            DOTween.Kill(buttonPlay, false);
            // The grow time is at most 0.3 s and at most half the gap. The shrink time is a
            // quarter of the gap, clamped to 0.1 to 0.5 s. A 0.4 s gap gives 0.2 s up and 0.1 s
            // down; a 2 s gap gives 0.3 s up and 0.5 s down.
            float duration = Mathf.Min(0.3f, 0.5f * timeToNextNote);
            discZoomingBg.DOScale(1f, duration).SetEase(Ease.Linear).OnComplete(delegate () {
                duration = Mathf.Clamp(0.25f * timeToNextNote, 0.1f, 0.5f);
                discZoomingBg.DOScale(0.9f, duration).SetEase(Ease.Linear);
            });
            buttonPlay.DOScale(1.1f, duration).SetEase(Ease.Linear).OnComplete(delegate () {
                duration = Mathf.Clamp(0.25f * timeToNextNote, 0.1f, 0.5f);
                buttonPlay.DOScale(1f, duration).SetEase(Ease.Linear);
            });
        }

        //plays the Song again after a bit of delay
        private IEnumerator restartPreview()
        {
            yield return new WaitForSeconds(3);

            //plays the song again if the songPreviewer is not playing
            if (SongPreviewer.instance.previewData == null)
            {
                // Goes through the button handler, so a restart is skipped while the songbook is
                // animating, and isPausedByUser is cleared.
                onClickButtonPreview();
            }
        }

        private void onPreviewStop()
        {
            isPreviewing = false;
            discRotateOverTime.enabled = false;

            if (songData.isEncrypted)
            {
                // This ends every coroutine on the component, not only the note tracker.
                StopAllCoroutines();
            }

            iconPlaying.SetActive(false);
            iconUnplaying.SetActive(true);
        }

        private void OnDisable()
        {
            // The shared previewer is stopped whenever the item is disabled or destroyed.
            SongPreviewer.instance.stop();
        }
    }
}
