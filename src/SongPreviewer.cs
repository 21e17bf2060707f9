/*
 * Plays one song preview at a time through the static SongPreviewer instance. A PreviewData holds
 * a preview's state: for encrypted songs SoundManager plays the mp3 and Update only counts time up
 * to duration, while for note songs Update walks each track's notes and plays piano samples as
 * their times pass. Callers build a PreviewData with createPreviewData, pass it to play, and
 * receive progress, per-note and stop callbacks. A stopped PreviewData keeps its time, so passing
 * it to play again resumes from there.
 */
using System.Collections.Generic;
using SongModel;
using UnityEngine;

namespace QuaroNor
{
    public class SongPreviewer : MonoBehaviour
    {
        public static SongPreviewer instance;

        internal PreviewData previewData;
        float elapsedTime;

        SoundManager soundManager;

        void Awake()
        {
            // The last SongPreviewer to wake becomes instance.
            instance = this;
            soundManager = FindObjectOfType<SoundManager>();
        }

        internal static PreviewData createPreviewData(SongData songData, OnPreviewProgress onProgress = null, System.Action onStop=null, bool isPlayFullSong=false)
        {
            return new PreviewData(songData, onProgress, onStop, isPlayFullSong);
        }               

        /// <summary>
        /// Starting a new preview first ends the current one, stopping its mp3 and firing its
        /// onStop. elapsedTime resumes from previewData.time. Songs with the local revision go
        /// through setupMp3Song and seek at once; downloaded songs load asynchronously and seek
        /// only after the clip is assigned.
        /// </summary>
        internal void play(PreviewData previewData)
        {
            if (this.previewData != null)
            {
                if (this.previewData.isEncrypted)
                {
                    soundManager.stopMp3Song();
                }

                if (this.previewData.onStop != null)
                {
                    this.previewData.onStop();               
                }
            }

            this.previewData = previewData;
            if (previewData.onResume != null)
            {
                previewData.onResume();
            }
            elapsedTime = previewData.time;

            if (previewData.isEncrypted)
            {
                if (previewData.songData.revision == SongData.LOCAL_SONG_REVISION)
                {
                    soundManager.setupMp3Song(previewData.songData);                    
                    soundManager.seekMp3To(previewData.time);
                }
                else {
                    soundManager.setupDownloadedMp3(previewData.songData, () => {                       
                        soundManager.seekMp3To(previewData.time);
                    });
                }                
            }
        }

        /// <summary>
        /// Unlike stopAndDispatchStopEvent, this does not call onStop.
        /// </summary>
        internal void stop()
        {
            if (previewData != null && previewData.isEncrypted)
            {                
                soundManager.stopMp3Song();
            }
            previewData = null;
        }

        internal void stopAndDispatchStopEvent()
        {
            if(previewData != null && previewData.isEncrypted)
            {               
                soundManager.stopMp3Song();
            }

            if (previewData != null && previewData.onStop != null)
            {
                previewData.onStop();
            }
            previewData = null;
        }

        /// <summary>
        /// percent is clamped to 0..1, so 0.5 of a 30 s preview gives 15 s. For note tracks, each
        /// played index is set to just before the first note at or after that time, so Update plays
        /// that note next. With notes at 0, 5 and 10, seeking to 6 gives index 1; a time past every
        /// note marks the whole track as played.
        /// </summary>
        internal void seekTo(float percent)
        {
            elapsedTime = Mathf.Clamp(percent, 0, 1) * previewData.duration;
            previewData.time = elapsedTime;
            if (previewData.isEncrypted) { soundManager.seekMp3To(elapsedTime); return; }
            //change current index playing
            for (int i = 0; i < previewData.tracks.Count; i++)
            {
                List<Note> notes = previewData.tracks[i].notes;
                previewData.playedNoteIndexes[i] = notes.Count - 1;

                for (int j = 0; j < notes.Count; j++)
                {
                    Note note = notes[j];
                    if (note.time >= elapsedTime)
                    {
                        previewData.playedNoteIndexes[i] = j - 1;
                        break;
                    }
                }
            }
        }

        void Update()
        {            
            if (previewData != null)
            {
                // Each frame plays at most one due note per track, so notes closer together than a
                // frame are spread over successive frames.
                elapsedTime += Time.deltaTime;              
                bool isDone = true;

                if (previewData.isEncrypted)
                {
                    if (elapsedTime < previewData.duration)
                    {
                        isDone = false;
                    }
                }
                else {
                    for (int track = 0; track < previewData.tracks.Count; track++)
                    {				
                        List<Note> notes = previewData.tracks[track].notes;

                        // get present note and time
                        int noteIndex = previewData.playedNoteIndexes[track] + 1;

                        // The track still has notes left, so the preview is not done even when the
                        // next note is not due yet.
                        if (noteIndex < notes.Count)
                        {					
                            Note note = notes[noteIndex];
                            if (elapsedTime >= note.time)
                            {	
                                previewData.playedNoteIndexes[track] = noteIndex;
                                soundManager.playNoteSound(0, note.midi, note.velocity);
                                // Only the first track reports played notes. It passes the gap to
                                // its next note, or 1 for its last note.
                                if (previewData.onNotePlayed != null && track == 0)
                                {
                                    if (noteIndex < notes.Count - 1)
                                    {
                                        previewData.onNotePlayed(notes[noteIndex + 1].time - note.time);
                                    }
                                    else
                                    {
                                        previewData.onNotePlayed(1f);
                                    }
                                }
                            }
                            isDone = false;
                        }
                    }
                }
                // check if all notes are played.

                if (isDone)
                {
                    // Once done, the preview rewinds to 0 and is dropped. onProgress(1) is sent
                    // only when onStop is also set.
                    if (previewData.isEncrypted)
                    {
                        soundManager.stopMp3Song();
                    }
                    previewData.reset();
                    if (previewData.onStop != null)
                    {      
                        if(previewData.onProgress != null)
                        {
                            previewData.onProgress(1f);
                        }
                        previewData.onStop();
                    }
                    previewData = null;
                }
                else
                {
                    previewData.time = elapsedTime;
                    if (previewData.onProgress != null)
                    {
                        // Progress is the fraction of duration elapsed; for example, 12 s of 30
                        // gives 0.4.
                        previewData.onProgress(previewData.time / previewData.duration);
                    }
                }
            }
        }
    }

    public class PreviewData
    {
        internal List<Track> tracks;
        internal float duration;
        internal float time;
        internal List<int> playedNoteIndexes;
        internal bool isEncrypted;
        internal SongData songData;
        internal OnNotePlayed onNotePlayed;
        internal OnPreviewProgress onProgress;
        internal System.Action onStop;
        internal System.Action onResume;

        /// <summary>
        /// Encrypted songs default to a 30 s duration. For a full song, the mp3 length replaces
        /// that once SoundManager reports it, which for downloaded songs happens later. Note songs
        /// are read with Song.fromFile, and a short preview trims them to 30 s.
        /// </summary>
        public PreviewData(SongData songData, OnPreviewProgress onProgress, System.Action onStop, bool isPlayFullSong)
        {
            if (songData.isEncrypted)
            {
                isEncrypted = true;
                this.songData = songData;
                time = 0;
                duration = 30;
                if (isPlayFullSong)
                {
                    SoundManager.getMp3SongDuration(songData, (t) =>
                    {
                        duration = t;
                    });
                }
            }
            else
            {
                Song song = SongModel.Song.fromFile(songData.file);
                duration = isPlayFullSong ? song.duration : calculateSongDuration(song);
                tracks = song.tracks;
                // Holds one played index per track. reset sets each to -1, meaning no note has
                // been played yet.
                playedNoteIndexes = new List<int>(new int[song.tracks.Count]);
                reset();
            }
            this.onProgress = onProgress;
            this.onStop = onStop;
        }

        /// <summary>
        /// get song duration - don't play more than 30 seconds
        /// </summary>
        /// <param name="song"></param>
        /// <returns></returns>
        static float calculateSongDuration(SongModel.Song song)
        {
            float duration = 0;
            foreach (SongModel.Track track in song.tracks)
            {
                // Removes every note starting after 30 s from the song's tracks. The duration can
                // therefore exceed 30 by the last note's length; a last note at 29 s lasting 2 s
                // gives 31.
                for (int i = track.notes.Count - 1; i >= 0; i--)
                {
                    if (track.notes[i].time > 30)
                    {
                        track.notes.RemoveAt(i);
                    }
                }

                if (track.notes.Count > 0)
                {
                    SongModel.Note lastNote = track.notes[track.notes.Count - 1];
                    if (lastNote.time + lastNote.duration > duration)
                    {
                        duration = lastNote.time + lastNote.duration;
                    }
                }
            }
            song.duration = duration;
            return duration;
        }       

        internal void reset()
        {
            time = 0;
            if (!isEncrypted)
            {
                for (int i = 0; i < playedNoteIndexes.Count; i++)
                {
                    playedNoteIndexes[i] = -1;
                }
            }
        }

        internal void trackPlayingNotes(OnNotePlayed onNotePlayed)
        {
            this.onNotePlayed = onNotePlayed;
        }
    }
}
