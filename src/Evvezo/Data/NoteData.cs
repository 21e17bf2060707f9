namespace Evvezo.Data
{
    public class NoteData
    {
        /// <summary>The MIDI note number.</summary>
        public int nodeID;
        /// <summary>Start and length in seconds.</summary>
        public float timeAppear;
        public float duration;
    }
}
