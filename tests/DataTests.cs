/*
 * Checks the game's data side: a song play reaching every analytics service, the Samples component
 * reading the encrypted MIDI sample, a JSON song loading from a swapped resources folder, and
 * NoteGeneration's reader on damaged data and on difficulties. Each test runs on the engine
 * GameTest resets. The reader tests go through read, which turns LoadFileContent's two callbacks
 * into one tuple so a test can see which of them ran. The JSON test swaps the static
 * EngineHost.resourcesPath and puts it back in finally, because later tests load songs from the
 * same path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evvezo.Data;
using Facebook.Unity;
using Firebase.Analytics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class DataTests : GameTest
    {
        /// <summary>
        /// The sample is taken from the test output folder, so it must be copied there under
        /// Assets/StreamingAssets. The reader tests only change byte arrays built from it, never
        /// the file itself.
        /// </summary>
        static readonly string SAMPLE = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets", "AllInMyHead.mid.encrypted");

        [Fact]
        public void playingASongIsRecordedByEveryAnalyticsService()
        {
            // The six logged-event lists are taken before boot, so the checks below scan the same
            // static collections the services add to during the run.
            var services = new[] { FirebaseAnalytics.loggedEvents, FB.loggedEvents, GoogleAnalyticsV3.loggedEvents, Tapstream.loggedEvents, Fabric.Answers.Answers.loggedEvents, UnityEngine.Analytics.Analytics.loggedEvents };
            boot();
            // The song book fills in its holders some frames after boot, so the test waits for the
            // EDM Party holder before tapping it. Single also fails if that title is shown twice.
            runUntil(() => UnityEngine.Object.FindObjectsOfType<SongHolder>().Any(h => h.title.text == "EDM Party"));
            UnityEngine.Object.FindObjectsOfType<SongHolder>().Single(h => h.title.text == "EDM Party").buttonPlay.GetComponent<Button>().onClick.Invoke();

            foreach (var events in services)
                lock (events) Assert.Contains(events, e => e.Key == "all_song_play_count" && e.Value.Values.Contains("EDM Party"));
            // Beyond being present, the last Facebook all_song_play_count event must carry
            // _valueToSum equal to 1f, the amount one play adds.
            Assert.Equal(1f, FB.loggedEvents.Last(e => e.Key == "all_song_play_count").Value["_valueToSum"]);
        }

        [Fact]
        public void samplesLoadsTheEncryptedMidiSampleAndReportsItsNotes()
        {
            // Samples does its work once it is added to a GameObject and reports through
            // EngineHost.errors. The test looks there for one line holding the notes as JSON and
            // another ending in their count.
            new GameObject("Samples").AddComponent<Samples>();
            runUntil(() => EngineHost.errors.Any(e => e.Contains("nodeID")));
            string json = EngineHost.errors.First(e => e.Contains("nodeID"));
            // Everything before the first '[' is dropped, so text in front of the array does not
            // break deserialization.
            var notes = JsonConvert.DeserializeObject<List<NoteData>>(json.Substring(json.IndexOf('[')));
            // The count line must end in a space and the same number the JSON held, for example "
            // 57" for 57 notes, which ties the two log lines together.
            Assert.Contains(EngineHost.errors, e => e.EndsWith(" " + notes.Count));
            Assert.True(notes.Count > 10);
            // nodeID must stay within 0 to 127, the MIDI note number range.
            Assert.All(notes, n => Assert.InRange(n.nodeID, 0, 127));
            // Comparing the list with its own ascending sort checks that appear times already come
            // in order. OrderBy is stable, so equal times do not fail the check.
            Assert.Equal(notes.OrderBy(n => n.timeAppear).Select(n => n.timeAppear), notes.Select(n => n.timeAppear));
        }

        // a JSON song with a track that has no notes loads, its length taken from the tracks that have notes
        [Fact]
        public void jsonSongWithATrackWithoutNotesLoadsWithTheOtherTracksLength()
        {
            // Twinkle is read from the real resources, given an extra track whose notes array is
            // empty, and written into a temp folder that later becomes the resources root.
            var json = JObject.Parse(File.ReadAllText(Path.Combine(EngineHost.resourcesPath, "songs", "endless", "Twinkle.json")));
            ((JArray)json["tracks"]).Add(new JObject { ["notes"] = new JArray() });
            string resources = EngineHost.resourcesPath, data = Directory.CreateTempSubdirectory("resources").FullName;
            File.WriteAllText(Path.Combine(data, "Twinkle.json"), json.ToString());
            // The reference duration is taken while resourcesPath still points at the real
            // resources. fromFile takes a path relative to that root, without the .json extension.
            float duration = SongModel.Song.fromFile("songs/endless/Twinkle").duration;
            EngineHost.resourcesPath = data;
            try
            {
                Assert.Equal(duration, SongModel.Song.fromFile("Twinkle").duration);
            }
            finally
            {
                // The path is restored before the folder is deleted, so tests that come later load
                // from the real resources again.
                EngineHost.resourcesPath = resources;
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Each callback assigns a local, so the tuple holds only what the callbacks set before
        /// LoadFileContent returned. Whichever did not run stays null.
        /// </summary>
        static (List<NoteData> notes, string error) read(byte[] bytes, Difficulty difficulty)
        {
            List<NoteData> notes = null;
            string error = null;
            NoteGeneration.LoadFileContent(bytes, difficulty, n => notes = n, e => error = e);
            return (notes, error);
        }

        [Theory]
        [InlineData("plain", "Not an encrypted song")]
        [InlineData("truncated", "The MIDI data is cut short")]
        public void noteReaderReportsBadDataThroughOnError(string damage, string message)
        {
            byte[] sample = File.ReadAllBytes(SAMPLE);
            // "plain" drops the leading NoteGeneration.MAGIC bytes, so the rest lacks the mark and
            // must be refused as not encrypted. "truncated" keeps the first half, for example 1000
            // of 2000 bytes, so the mark is still there but the MIDI data ends early.
            byte[] bytes = damage == "plain" ? sample.Skip(NoteGeneration.MAGIC.Length).ToArray() : sample.Take(sample.Length / 2).ToArray();
            var (notes, error) = read(bytes, Difficulty.KHO);
            Assert.Null(notes);
            Assert.Equal(message, error);
        }

        [Fact]
        public void normalDifficultyThinsCloseNotesWhileHardKeepsThemAll()
        {
            byte[] sample = File.ReadAllBytes(SAMPLE);
            var all = read(sample, Difficulty.KHO).notes;
            var normal = read(sample, Difficulty.Normal).notes;
            // The full read must hold at least one pair of neighbours closer than NORMAL_MIN_GAP;
            // otherwise the thinning checks below would pass without proving anything.
            Assert.Contains(all.Zip(all.Skip(1)), p => p.Second.timeAppear - p.First.timeAppear < NoteGeneration.NORMAL_MIN_GAP);
            Assert.InRange(normal.Count, 1, all.Count - 1);
            Assert.All(normal.Zip(normal.Skip(1)), p => Assert.True(p.Second.timeAppear - p.First.timeAppear >= NoteGeneration.NORMAL_MIN_GAP));
            // Thinning keeps the first note and only drops notes, never moves them. With full
            // times 0, 0.1 and 0.5 and a gap of 0.3, the list 0, 0.5 would pass every check here.
            Assert.Equal(all[0].timeAppear, normal[0].timeAppear);
            Assert.Subset(new HashSet<float>(all.Select(n => n.timeAppear)), new HashSet<float>(normal.Select(n => n.timeAppear)));
        }
    }
}
