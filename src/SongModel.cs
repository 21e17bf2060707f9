/*
 * Holds a song's note data and the ways to load it. fromFile deserializes a JSON text asset from
 * Resources. fromEncryptedFile and fromDownloadedFile instead read bytes from Resources, an
 * absolute path or persistentDataPath, and hand them to NoteGeneration through parseNotesToTrack.
 * tracks[0] is the main track and gets three checkpoints at thirds of its note count when none are
 * set; only fromFile also computes duration.
 */
using System.Collections.Generic;
using System.IO;
using QuaroNor;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using Evvezo.Data;

namespace SongModel
{
    public class Event
    {
        public int number;
        public float time;
        public float value;
    }

    public class Header
    {
        public float PPQ;
        public List<int> timeSignature;
        public float bpm;
        public string name;
    }

    public class Note
    {
        public float velocity = 127f;
        public string name;
        public int midi;
        public float time;
        public float duration;
    }

    public class Song
    {
        public const int mainTrackIndex = 0;

        public Header header;
        public float startTime;
        public float duration;
        public List<Track> tracks;

        public static Song fromFile(string filePath)
        {
            // filePath is a Resources path without an extension, and the asset must be a TextAsset
            // for this cast.
            TextAsset jsonFile = (TextAsset)Resources.Load(filePath);
            Song song = JsonReader.Deserialize<Song>(jsonFile.text);
            
            Track mainTrack = song.tracks[0];
			// Missing checkpoints default to thirds of the note count; for example, 30 notes give
			// 10, 20 and 29. The log line below reads three entries, so checkpoints loaded from
			// JSON need at least three.
			if (mainTrack.checkPoints == null || mainTrack.checkPoints.Count == 0)
			{
                Debug.Log("add 3 checkPoints");
				mainTrack.checkPoints = new List<int>();
				mainTrack.checkPoints.Add(mainTrack.notes.Count / 3);
				mainTrack.checkPoints.Add(2 * mainTrack.notes.Count / 3);
				mainTrack.checkPoints.Add(mainTrack.notes.Count - 1);
			}
            Debug.Log("checkPoint = [" + mainTrack.checkPoints[0] + ", " + mainTrack.checkPoints[1] + ", " + mainTrack.checkPoints[2] + "]");
            song.duration = calculateSongDuration(song);
            return song;
        }

        /// <summary>
        /// Takes the end time of each track's last note, relying on notes being in time order, and
        /// keeps the largest. For example, tracks ending at 12.5 and 14 give 14. Empty tracks are
        /// skipped, so a song with no notes lasts 0.
        /// </summary>
        private static float calculateSongDuration(Song song)
        {
            float duration = 0;
            foreach (SongModel.Track track in song.tracks)
            {
                if (track.notes.Count == 0) continue;
                SongModel.Note lastNote = track.notes[track.notes.Count - 1];
                duration = Mathf.Max(duration, lastNote.time + lastNote.duration);
            }
            return duration;
        }

        /// <summary>
        /// Builds a one-track song with no header and no duration. loadFromDevice chooses an
        /// absolute file path over a Resources path.
        /// </summary>
        public static Song fromEncryptedFile(string filePath, bool loadFromDevice)
        {
            Song song = new Song();
            song.tracks = new List<Track>();

            Track track = new Track();
            song.tracks.Add(track);

            if (!loadFromDevice)
            {
                TextAsset encryptedContent = (TextAsset)Resources.Load(filePath);

                parseNotesToTrack(track, encryptedContent.bytes);
            }
            else {
                byte[] bytes = File.ReadAllBytes(filePath);
                parseNotesToTrack(track, bytes);
            }
            return song;
        }

        /// <summary>
        /// The track is filled only inside the success callback, always with Normal difficulty. On
        /// error the message is just logged and notes stays as it was. Each NoteData's nodeID
        /// becomes midi and its timeAppear becomes time.
        /// </summary>
        static private void parseNotesToTrack(Track track, byte[] fileData)
        {         
            NoteGeneration.LoadFileContent(fileData,Difficulty.Normal,
             (List<NoteData> resSucess) =>
            {
                track.notes = new List<Note>();

                foreach (NoteData noteData in resSucess)
                {
                    SongModel.Note note = new SongModel.Note();
                    note.duration = noteData.duration;
                    note.midi = noteData.nodeID;
                    note.time = noteData.timeAppear;

                    track.notes.Add(note);
                }
                track.checkPoints = new List<int>();
                track.checkPoints.Add(track.notes.Count / 3);
                track.checkPoints.Add(2 * track.notes.Count / 3);
                track.checkPoints.Add(track.notes.Count - 1);

            },
            (string resError) =>
            {
                Debug.LogError("Error:" + resError);
            }
        );
        }

        static internal Song fromDownloadedFile(SongData songData)
        {
            Song song = new Song();
            song.tracks = new List<Track>();

            SongModel.Track track = new SongModel.Track();
            song.tracks.Add(track);

            // songData.file is relative, for example 'encrypted/abc' from the server list, and is
            // resolved under persistentDataPath.
            string path = System.IO.Path.Combine(Application.persistentDataPath, songData.file);

            byte[] bytes = File.ReadAllBytes(path);
            parseNotesToTrack(track, bytes);

            return song;
        }
    }

    public class Track
    {        
        //for control        
        public float startTime;
        public float duration;
        public int length;
        public List<Note> notes;

        //controller
        public Dictionary<string, List<Event>> controlChanges;
        public int id;
        public int instrumentNumber;
        public string instrument;
        public string instrumentFamily;
        public int channelNumber;
        public bool isPercussion;

        public List<int> checkPoints;
    }
}
