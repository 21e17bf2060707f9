/*
 * Turns an encrypted song into a time-sorted list of notes. decrypt checks and strips the prefix
 * and undoes the repeating-key XOR. readMidi walks the chunks, pairs note on and off events and
 * gathers tempo changes, then converts ticks to seconds through the tempo map. LoadFileContent
 * catches any failure and reports it through onError, then thins the notes for Normal difficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvezo.Data
{
    /// <summary>
    /// Reads the game's encrypted songs: MAGIC, then a standard MIDI file XOR-ed with KEY.
    /// </summary>
    public static class NoteGeneration
    {
        internal const string MAGIC = "EVZM";
        const string KEY = "Evvezo.QuaroNor";
        /// <summary>Normal drops a note starting closer than this (seconds) to the previous kept one.</summary>
        public const float NORMAL_MIN_GAP = 0.25f;
        /// <summary>MIDI's default tempo, microseconds per quarter note (120 bpm).</summary>
        const int DEFAULT_TEMPO = 500000;
        /// <summary>
        /// The standard MIDI header and track chunk tags, read as big-endian ints.
        /// </summary>
        const int CHUNK_HEADER = 0x4D546864, CHUNK_TRACK = 0x4D54726B;
        const int META = 0xFF, META_TEMPO = 0x51, META_END = 0x2F, SYSEX = 0xF0, SYSEX_ESCAPE = 0xF7;
        /// <summary>
        /// Event kinds are a status byte's high nibble; 0x93, for example, is NOTE_ON on channel 3.
        /// </summary>
        const int NOTE_OFF = 0x8, NOTE_ON = 0x9, PROGRAM = 0xC, PRESSURE = 0xD, SYSTEM = 0xF;

        /// <summary>
        /// onSuccess runs outside the try, so an exception from the callback itself does not become
        /// onError.
        /// </summary>
        public static void LoadFileContent(byte[] bytes, Difficulty difficulty, Action<List<NoteData>> onSuccess, Action<string> onError)
        {
            List<NoteData> notes;
            try
            {
                notes = readMidi(decrypt(bytes));
            }
            catch (Exception e)
            {
                // Reads past the end of the data, including chunks cut short, all throw
                // IndexOutOfRangeException and get this message.
                onError(e is IndexOutOfRangeException ? "The MIDI data is cut short" : e.Message);
                return;
            }

            List<NoteData> kept = new List<NoteData>();
            foreach (NoteData note in notes)
            {
                // Compares with the last kept note, not the last read. Starts of 0, 0.1, 0.2 and
                // 0.3 keep only 0 and 0.3. Equal starts give a gap of 0, so a chord keeps only its
                // lowest note.
                if (difficulty != Difficulty.Normal || kept.Count == 0 || note.timeAppear - kept[kept.Count - 1].timeAppear >= NORMAL_MIN_GAP)
                {
                    kept.Add(note);
                }
            }
            onSuccess(kept);
        }

        static byte[] decrypt(byte[] bytes)
        {
            // Null, too short or a wrong prefix all fail the same way.
            if (bytes == null || bytes.Length < MAGIC.Length || !bytes.Take(MAGIC.Length).SequenceEqual(MAGIC.Select(c => (byte)c)))
            {
                throw new FormatException("Not an encrypted song");
            }
            byte[] midi = new byte[bytes.Length - MAGIC.Length];
            for (int i = 0; i < midi.Length; i++)
            {
                // The key restarts at the first byte after the prefix: byte i uses key character i
                // mod key length.
                midi[i] = (byte)(bytes[i + MAGIC.Length] ^ KEY[i % KEY.Length]);
            }
            return midi;
        }

        /// <summary>Notes of every track of a format 0 or 1 MIDI file, in time order.</summary>
        static List<NoteData> readMidi(byte[] d)
        {
            int pos = 0;
            // Reads size bytes big-endian and advances pos; 00 60 gives 96.
            int number(int size)
            {
                int value = 0;
                for (int i = 0; i < size; i++)
                {
                    value = value << 8 | d[pos++];
                }
                return value;
            }
            // A MIDI variable-length number has 7 bits per byte and the high bit set on all but
            // the last, so 81 00 gives 128.
            int variable()
            {
                int value = 0, b;
                do
                {
                    b = d[pos++];
                    value = value << 7 | b & 0x7F;
                } while ((b & 0x80) != 0);
                return value;
            }
            int chunk(out int end)
            {
                int type = number(4), length = number(4);
                // end is where the next chunk starts. A length whose top byte is 0x80 or more
                // reads negative and, like one running past the data, counts as cut short.
                end = pos + length;
                if (length < 0 || end > d.Length)
                {
                    throw new IndexOutOfRangeException();
                }
                return type;
            }

            if (chunk(out int headerEnd) != CHUNK_HEADER)
            {
                throw new FormatException("Not a MIDI file");
            }
            // The header holds the format, the track count and the ticks per quarter note.
            int format = number(2), trackCount = number(2), division = number(2);
            if (format > 1)
            {
                throw new FormatException("MIDI format " + format + " is not supported");
            }
            // A set top bit means SMPTE frames instead of ticks per quarter; zero would make every
            // time infinite.
            if (division == 0 || (division & 0x8000) != 0)
            {
                throw new FormatException("SMPTE time division is not supported");
            }
            // Skips any header bytes beyond the six read.
            pos = headerEnd;

            List<long[]> tempos = new List<long[]>(); // tick, microseconds per quarter note
            List<long[]> found = new List<long[]>(); // start tick, end tick, note
            for (int track = 0; track < trackCount; track++)
            {
                // An unknown chunk is skipped without counting as a track, so trackCount track
                // chunks are still read.
                if (chunk(out int end) != CHUNK_TRACK)
                {
                    pos = end;
                    track--;
                    continue;
                }
                // Open notes are kept per track, so a note on left unmatched at track end is
                // dropped.
                List<long[]> open = new List<long[]>(); // start tick, channel and note
                long tick = 0;
                // Running status: the last status byte stays in effect for events that start with
                // a data byte.
                int status = 0;
                while (pos < end)
                {
                    // Delta times add up to an absolute tick within the track; each track restarts
                    // at 0.
                    tick += variable();
                    int b = d[pos++];
                    if (b == META)
                    {
                        int type = d[pos++], length = variable();
                        if (type == META_TEMPO && length == 3)
                        {
                            // number(3) reads and passes the three tempo bytes, so no skip is
                            // needed here.
                            tempos.Add(new long[] { tick, number(3) });
                        }
                        else
                        {
                            pos += length;
                        }
                        // End of track stops reading even if bytes remain; pos is then moved to
                        // the chunk end.
                        if (type == META_END)
                        {
                            break;
                        }
                        continue;
                    }
                    if (b == SYSEX || b == SYSEX_ESCAPE)
                    {
                        int length = variable();
                        pos += length;
                        continue;
                    }
                    // A data byte here means running status, so pos steps back to read it as the
                    // first data byte.
                    if (b < 0x80)
                    {
                        if (status == 0)
                        {
                            throw new FormatException("MIDI data byte without a status");
                        }
                        pos--;
                    }
                    else
                    {
                        status = b;
                    }

                    int kind = status >> 4;
                    // Meta and sysex are handled above; any other system status is rejected.
                    if (kind == SYSTEM)
                    {
                        throw new FormatException("Unexpected MIDI event " + status);
                    }
                    int note = d[pos++];
                    // Program change and channel pressure carry one data byte, every other channel
                    // message two.
                    int velocity = kind == PROGRAM || kind == PRESSURE ? 0 : d[pos++];
                    // The key joins channel and note: channel 2, note 60 gives 0x23C, so one note
                    // on different channels pairs separately.
                    long key = (status & 0x0F) << 8 | note;
                    // A velocity of 0 falls to the next branch and ends the note, as MIDI allows;
                    // other messages are read and ignored.
                    if (kind == NOTE_ON && velocity > 0)
                    {
                        open.Add(new long[] { tick, key });
                    }
                    else if (kind == NOTE_ON || kind == NOTE_OFF)
                    {
                        // FindIndex takes the earliest match, so overlapping repeats of one key
                        // close first in, first out.
                        int index = open.FindIndex(o => o[1] == key);
                        if (index >= 0)
                        {
                            // Only the note number is stored; the channel is dropped from the
                            // result.
                            found.Add(new long[] { open[index][0], tick, note });
                            open.RemoveAt(index);
                        }
                    }
                }
                // Realigns to the chunk boundary after an early end of track or a read past it.
                pos = end;
            }

            // Sorted because tempo changes from different tracks arrive track by track.
            List<long[]> tempoMap = tempos.OrderBy(t => t[0]).ToList();
            float seconds(long tick)
            {
                // Ticks before the first change use the default tempo.
                double micros = 0, tempo = DEFAULT_TEMPO;
                long last = 0;
                foreach (long[] change in tempoMap)
                {
                    // A change at this very tick only affects later ticks.
                    if (change[0] >= tick)
                    {
                        break;
                    }
                    micros += (change[0] - last) * tempo;
                    last = change[0];
                    tempo = change[1];
                }
                // At 480 ticks per quarter and the default tempo, tick 960 is 960 × 500000 / 480 /
                // 1e6 = 1 s. With a change to 250000 at tick 480, tick 960 is 0.5 + 0.25 = 0.75 s.
                return (float)((micros + (tick - last) * tempo) / division / 1e6);
            }

            // Equal starts are ordered by note number, lowest first, which decides the chord note
            // Normal keeps.
            return found.OrderBy(n => n[0]).ThenBy(n => n[2]).Select(n => new NoteData
            {
                nodeID = (int)n[2],
                timeAppear = seconds(n[0]),
                duration = seconds(n[1]) - seconds(n[0])
            }).ToList();
        }
    }
}
